/*
 * Builds each scene variable as stored data that refers to its device only by the device's Name.
 */
using AlveMex.AutoGen;
using AlveMex.Data;

namespace AlveMex.Communication
{
    class AlexaVariableGenerator : BaseVariableGenerator
    {
        protected override AlveMex.Data.BaseDeviceVariable CreateSceneVariable(Device device)
        {
            return new AlveMex.Data.AlexaVariable { DeviceName = device.Name };
        }
    }
}
