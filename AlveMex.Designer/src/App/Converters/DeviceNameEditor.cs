/*
 * Property-grid editor for the DeviceName property of GroupDevice, offering the device names held
 * by the shared application view model.
 */
using AlveMex;
using AlveMex.Data;
using System.Windows;
using System.Windows.Controls.Primitives;
using ICSharpCode.WpfDesign.Designer.Services;
using ICSharpCode.WpfDesign.XamlDom;
using System.Windows.Forms;
using ICSharpCode.WpfDesign.PropertyGrid;

namespace App.Converters
{
    [PropertyEditor(typeof(GroupDevice), "DeviceName")]
    public sealed partial class DeviceNameEditor : ComboBoxBase
    {
        public DeviceNameEditor()
        {
            InitializeComponent();
            GotFocus += LoadDeviceNames;
        }

        /// <summary>
        /// Runs on every focus, so names added since the last edit appear in the list. The array is
        /// cloned, so the list does not hold the view model's own array instance.
        /// </summary>
        void LoadDeviceNames(object sender, RoutedEventArgs e)
        {
            ItemsSource = (string[])AppViewModel.Current.DeviceNames.Clone();
        }
    }
}
