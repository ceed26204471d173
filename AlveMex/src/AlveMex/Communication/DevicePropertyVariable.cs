/*
 * Mirrors one property of a device, chosen by name in the variable data, as a variable value. The
 * constructor subscribes to the device's PropertyChanged event and copies the current value at
 * once. Later changes to that same property copy it again, and Dispose unsubscribes. The variable
 * cannot be set from the view, because SetVariableFromView throws.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    class DevicePropertyVariable : IInternalVariable
    {
        /// <summary>
        /// Hides the base Data with the device-property type; the `as` cast makes it null if the
        /// base data is of another type.
        /// </summary>
        public new Data.DevicePropertyVariable Data => base.Data as Data.DevicePropertyVariable;
        public Data.Device Device => Data?.Device;

        public DevicePropertyVariable(Data.DevicePropertyVariable variableData) : base(variableData)
        {
            Device.PropertyChanged += OnDevicePropertyChanged;
            SetPropertyVariable();
        }

        public override void Dispose()
        {
            base.Dispose();
            if (Device != null)
            {
                Device.PropertyChanged -= OnDevicePropertyChanged;
            }
        }

        /// <summary>
        /// Copies the property named by Data.Property into the variable by matching that name
        /// against the device's property names. Capabilities and Attributes are passed as arrays
        /// built by the device's helper methods. A name not listed here leaves the variable
        /// unchanged, and a missing device makes the method return without doing anything.
        /// </summary>
        private void SetPropertyVariable()
        {
            if (Device == null) { return; }
            switch (Data.Property)
            {
                case nameof(Device.Id):
                    SetVariable(Device.Id);
                    break;
                case nameof(Device.DisplayName):
                    SetVariable(Device.DisplayName);
                    break;
                case nameof(Device.Name):
                    SetVariable(Device.Name);
                    break;
                case nameof(Device.Icon):
                    SetVariable(Device.Icon);
                    break;
                case nameof(Device.DeviceType):
                    SetVariable(Device.DeviceType);
                    break;
                case nameof(Device.TileTemplate):
                    SetVariable(Device.TileTemplate);
                    break;
                case nameof(Device.DetailsTemplate):
                    SetVariable(Device.DetailsTemplate);
                    break;
                case nameof(Device.Capabilities):
                    SetVariable(Device.GetCapabilitiesArray());
                    break;
                case nameof(Device.Attributes):
                    SetVariable(Device.GetAttributesArray());
                    break;
            }
        }

        private void OnDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to the mirrored property triggers a new copy; changes to the device's
            // other properties are ignored.
            if (e.PropertyName == Data.Property)
            {
                SetPropertyVariable();
            }
        }

        public override Task SetVariableFromView(string value)
        {
            throw new NotSupportedException();
        }
    }

}
