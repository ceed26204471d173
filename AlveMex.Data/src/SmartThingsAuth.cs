/*
 * Holds one access token string, with no serialization attributes or logic.
 */
namespace AlveMex.Data {
    public class SmartThingsAuth {
        public string AccessToken { get; set; }
    }
}
