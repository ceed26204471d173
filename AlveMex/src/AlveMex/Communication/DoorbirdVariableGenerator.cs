/*
 * Supplies the variables for a Doorbird device by overriding four factory methods of
 * BaseVariableGenerator. Each method builds a DoorbirdVariable tagged with the device's Id and an
 * attribute name. All but the stream variable wrap it in a RemappedVariable that pairs raw values
 * with readable ones.
 */
using System;
using AlveMex.Data;

namespace AlveMex.Communication
{
    class DoorbirdVariableGenerator : BaseVariableGenerator
    {
        /// <summary>
        /// The stream variable is returned unwrapped, so no value pairing is registered for it.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateStreamVariable(Device device)
        {
            return new AlveMex.Data.DoorbirdVariable
            {
                Id = device.Id,
                Attribute = "Stream"
            };
        }

        protected override AlveMex.Data.RemappedVariable CreateButtonVariable(Device device)
        {
            var remapper = new AlveMex.Data.RemappedVariable(new AlveMex.Data.DoorbirdVariable
            {
                Id = device.Id,
                Attribute = "Button"
            });
            // Button values "H" and "L" are paired with "Pushed" and "Standby". The motion
            // variable below reuses the same raw codes with different words.
            remapper.AddMapping("H", "Pushed");
            remapper.AddMapping("L", "Standby");
            return remapper;
        }

        protected override AlveMex.Data.RemappedVariable CreateMotionVariable(Device device)
        {
            var remapper = new AlveMex.Data.RemappedVariable(new AlveMex.Data.DoorbirdVariable
            {
                Id = device.Id,
                Attribute = "Motion"
            });
            remapper.AddMapping("H", "Active");
            remapper.AddMapping("L", "Inactive");
            return remapper;
        }

        protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device)
        {
            var remapper = new AlveMex.Data.RemappedVariable(new AlveMex.Data.DoorbirdVariable
            {
                Id = device.Id,
                Attribute = "Switch"
            });
            // Switch values keep their names, so "On" and "Off" are registered as pairs that map
            // to themselves.
            remapper.AddMapping("Off", "Off");
            remapper.AddMapping("On", "On");
            return remapper;
        }
    }
}
