/*
 * Builds a DeviceScene record; the base class recognises this builder and always gives it the
 * Scene type.
 */
using AlveMex.Data;

namespace AlveMex.AutoGen.Objects
{
    class SceneBuilder : AutoGenObject
    {
        public SceneBuilder(string id) : base(id)
        {
        }

        public override Device Build()
        {
            DeviceScene scene = new DeviceScene();
            InitializeDevice(scene);
            return scene;
        }
    }
}
