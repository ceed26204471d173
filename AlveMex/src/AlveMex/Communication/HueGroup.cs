using System.Collections.Generic;
using System.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// A bridge group: its state is worked out from the member lights the bridge reports, and its
    /// scenes are the ones the bridge stores for the group.
    /// </summary>
    internal class HueGroup
    {
        readonly HueBridge _bridge;

        public HueGroup(HueBridge bridge, string id)
        {
            _bridge = bridge;
            Id = id;
            Variables = new List<HueVariable>();
            Lights = new List<HueLight>();
            Scenes = new List<HueScene>();
        }

        public string Id { get; }

        public List<HueVariable> Variables { get; }

        public List<HueLight> Lights { get; }

        public List<HueScene> Scenes { get; }

        /// <summary>
        /// The group is on while any member light is on; brightness, colour and colour temperature
        /// are those of the first member light that is on.
        /// </summary>
        public void UpdateVariables()
        {
            HueLight lead = Lights.FirstOrDefault(x => x.GetIsOn() == true) ?? Lights.FirstOrDefault();
            foreach (HueVariable variable in Variables)
            {
                switch (variable.Attribute)
                {
                    case AlveMex.Data.HueAttribute.power:
                        if (Lights.Count > 0)
                            variable.SetVariable(Lights.Any(x => x.GetIsOn() == true) ? "true" : "false");
                        break;
                    case AlveMex.Data.HueAttribute.reachable:
                        if (Lights.Count > 0)
                            variable.SetVariable(Lights.Any(x => x.GetIsReachable() == true) ? "true" : "false");
                        break;
                    case AlveMex.Data.HueAttribute.brightness:
                        if (lead != null)
                            variable.SetVariable(lead.GetBrightness() == null ? null : lead.GetBrightness().ToString());
                        break;
                    case AlveMex.Data.HueAttribute.color:
                        if (lead != null)
                            variable.SetVariable(lead.GetColorHex());
                        break;
                    case AlveMex.Data.HueAttribute.color_temperature:
                        if (lead != null)
                            variable.SetVariable(lead.GetColorTemperature() == null ? null : lead.GetColorTemperature().ToString());
                        break;
                    case AlveMex.Data.HueAttribute.supported_scenes:
                        variable.SetVariable(Scenes.Select(x => x.Name).ToArray());
                        break;
                }
            }
        }
    }
}
