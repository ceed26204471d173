/*
 * An internal variable naming one property of a Scene; the name, scene and property are fixed at
 * construction.
 */
namespace AlveMex.Data
{
    public class ScenePropertyVariable : InternalVariable
    {
        public Scene Scene { get; }
        public string Property { get; }

        public ScenePropertyVariable(string name, Scene scene, string property)
        {
            Name = name;
            Scene = scene;
            Property = property;
        }
    }
}
