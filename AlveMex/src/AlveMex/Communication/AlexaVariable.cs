/*
 * Wraps stored variable data and links it to the source device whose Name equals the data's
 * DeviceName; that device's Id acts as the voice command.
 */
using System.Linq;
using AlveMex.Data;

namespace AlveMex.Communication
{
    class AlexaVariable : BaseDeviceVariable
    {
        public string VoiceCommand => Device?.Id;

        public Device Device { get; }

        public AlveMex.Data.AlexaVariable Data => base.Data as AlveMex.Data.AlexaVariable;

        public AlexaVariable(AlveMex.Data.AlexaVoiceService source, AlveMex.Data.AlexaVariable data) : base(data)
        {
            // Takes the first match; with none, Device and VoiceCommand are null.
            Device = source.Devices.Where(x => x.Name == data.DeviceName).FirstOrDefault();
        }

        public override bool providesStatus()
        {
            return false;
        }
    }
}
