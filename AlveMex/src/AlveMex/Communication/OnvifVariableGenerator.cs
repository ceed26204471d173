/*
 * Creates the stream and snapshot variable data for a generated device and uses the device id as
 * the profile token, so the ONVIF source groups both under one camera profile.
 */
using System;

namespace AlveMex.Communication
{
    internal class OnvifVariableGenerator : BaseVariableGenerator
    {
        protected override AlveMex.Data.BaseDeviceVariable CreateStreamVariable(AlveMex.Data.Device device) => new AlveMex.Data.OnvifVariable
        {
            ProfileToken = device.Id,
            Attribute = "Stream"
        };

        protected override AlveMex.Data.BaseDeviceVariable CreateSnapshotVariable(AlveMex.Data.Device device) => new AlveMex.Data.OnvifVariable
        {
            ProfileToken = device.Id,
            Attribute = "Snapshot"
        };
    }
}
