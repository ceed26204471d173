/*
 * Holds a scene's bridge id and name; InitializeGroups fills it, and scene writes look it up by
 * name.
 */
namespace AlveMex.Communication
{
    class HueScene
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}
