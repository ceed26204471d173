using System.ComponentModel;
using System.Windows;

namespace AlveMex.Controls
{
    /// <summary>
    /// Tiles of the devices of a group (Data.DeviceBrowser). DeviceGroup and Group hold names from
    /// the project.
    /// </summary>
    public class DeviceBrowser : SimpleControl
    {
        public static readonly DependencyProperty DeviceGroupProperty =
            DependencyProperty.Register("DeviceGroup", typeof(string), typeof(DeviceBrowser));

        [Category("Common")]
        public string DeviceGroup
        {
            get => (string)GetValue(DeviceGroupProperty);
            set => SetValue(DeviceGroupProperty, value);
        }

        public static readonly DependencyProperty GroupProperty =
            DependencyProperty.Register("Group", typeof(string), typeof(DeviceBrowser));

        [Category("Common")]
        public string Group
        {
            get => (string)GetValue(GroupProperty);
            set => SetValue(GroupProperty, value);
        }
    }
}
