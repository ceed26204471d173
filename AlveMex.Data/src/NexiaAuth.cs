/*
 * Holds a single activation code string, with no serialization attributes and no behaviour.
 */
namespace AlveMex.Data {
    public class NexiaAuth {
        public string ActivationCode { get; set; }
    }
}
