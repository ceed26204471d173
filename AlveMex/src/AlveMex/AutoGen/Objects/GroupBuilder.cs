using System.Collections.Generic;
using AlveMex.Data;

namespace AlveMex.AutoGen.Objects
{
    /// <summary>
    /// A wrapper object that represents a device group.
    /// </summary>
    class GroupBuilder : DeviceBuilder
    {
        /// <summary>
        /// Build passes this to string.Join without a null check, so it must be set before Build is
        /// called.
        /// </summary>
        public List<string> MembersNew { get; set; } // A list of member IDs

        public GroupBuilder(string id) : base(id)
        {
        }

        public override Device Build()
        {
            DeviceGroup group = new DeviceGroup();
            // Member IDs are stored joined by carriage returns, the same separator used for
            // Capabilities.
            group.Members = string.Join("\r", MembersNew);
            InitializeDevice(group);
            return group;
        }
    }
}
