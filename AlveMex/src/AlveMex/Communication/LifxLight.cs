using System;
using System.Collections.Generic;

namespace AlveMex.Communication
{
    /// <summary>
    /// Last known state of one light (or group) of the LIFX account, as text the variables take
    /// directly; SetTimestamp is when the app last changed it, so polling leaves it alone for a
    /// while.
    /// </summary>
    internal class LifxLight
    {
        public string Id { get; }
        public string Name { get; set; }
        public string Group { get; set; }
        public string GroupName { get; set; }
        public string Connected { get; set; }
        public string Power { get; set; }
        public string Brightness { get; set; }
        public string Color { get; set; }
        public string ColorTemperature { get; set; }
        public bool HasColor { get; set; }
        public bool HasColorTemperature { get; set; }
        public DateTime SetTimestamp { get; set; }
        public List<LifxVariable> Variables { get; } = new List<LifxVariable>();

        public LifxLight(string id)
        {
            Id = id;
        }

        public void UpdateVariables()
        {
            foreach (var variable in Variables)
            {
                switch (variable.Attribute)
                {
                    case AlveMex.Data.LifxAttribute.brightness:
                        variable.SetVariable(Brightness);
                        break;
                    case AlveMex.Data.LifxAttribute.color:
                        variable.SetVariable(Color);
                        break;
                    case AlveMex.Data.LifxAttribute.color_temperature:
                        variable.SetVariable(ColorTemperature);
                        break;
                    case AlveMex.Data.LifxAttribute.connected:
                        variable.SetVariable(Connected);
                        break;
                    case AlveMex.Data.LifxAttribute.power:
                        variable.SetVariable(Power);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// A group shows the state of one of its lights (see LifxClient.GetDefaultLightForGroup).
    /// </summary>
    internal class LifxGroup : LifxLight
    {
        public LifxGroup(string id) : base(id)
        {
        }
    }

    internal class LifxVariable : BaseDeviceVariable
    {
        public new AlveMex.Data.LifxVariable Data => base.Data as AlveMex.Data.LifxVariable;
        public string Identifier => Data.Identifier;
        public AlveMex.Data.LifxCategory Category => Data.Category;
        public AlveMex.Data.LifxAttribute Attribute => Data.Attribute;

        public LifxVariable(AlveMex.Data.LifxVariable data) : base(data)
        {
        }

        public override bool providesStatus() => Category != AlveMex.Data.LifxCategory.scene;
    }
}
