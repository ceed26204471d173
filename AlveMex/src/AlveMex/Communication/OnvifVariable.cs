/*
 * Exposes the profile token and attribute of the stored ONVIF variable data, which the source uses
 * to group variables by profile and to pick their URI.
 */
using System;

namespace AlveMex.Communication
{
    internal class OnvifVariable : BaseDeviceVariable
    {
        public new AlveMex.Data.OnvifVariable Data => base.Data as AlveMex.Data.OnvifVariable;
        public string Attribute => Data.Attribute;
        public string ProfileToken => Data.ProfileToken;

        public OnvifVariable(AlveMex.Data.OnvifVariable data) : base(data)
        {
        }
    }
}
