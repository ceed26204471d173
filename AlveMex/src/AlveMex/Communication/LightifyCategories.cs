/*
 * Holds the Lightify category names as string constants.
 */
namespace AlveMex.Communication
{
    internal class LightifyCategories
    {
        public const string device = "device";

        public const string group = "group";

        public const string scene = "scene";
    }
}
