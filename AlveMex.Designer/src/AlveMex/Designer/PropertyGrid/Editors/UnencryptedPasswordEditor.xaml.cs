/*
 * Edits the listed password, passcode and token properties in a masked PasswordBox. When the
 * DataContext changes, it caches the PropertyEditorControl and the selected object as a
 * BaseDeviceSource, and loads the current value into the box. Losing focus writes the box's text
 * back as the property value, and Enter triggers the same commit at once. A write happens only
 * while both cached values are non-null, so edits are dropped when the selected object is not a
 * BaseDeviceSource.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AlveMex.Data;
using ICSharpCode.WpfDesign.PropertyGrid;

namespace AlveMex.Designer.PropertyGrid.Editors
{
    [PropertyEditor(typeof(Ewelink), nameof(Ewelink.Password))]
    [PropertyEditor(typeof(LightifyClient), nameof(LightifyClient.Password))]
    [PropertyEditor(typeof(IPCamera), nameof(IPCamera.Password))]
    [PropertyEditor(typeof(PandoraRadio), nameof(PandoraRadio.Password))]
    [PropertyEditor(typeof(Dropcam), nameof(Dropcam.Password))]
    [PropertyEditor(typeof(ArloClient), nameof(ArloClient.Password))]
    [PropertyEditor(typeof(LutronTelnetClient), nameof(LutronTelnetClient.Password))]
    [PropertyEditor(typeof(MyQGateway), nameof(MyQGateway.Password))]
    [PropertyEditor(typeof(FghcClient), nameof(FghcClient.Password))]
    [PropertyEditor(typeof(HomeSeerClient), nameof(HomeSeerClient.Password))]
    [PropertyEditor(typeof(MqttClient), nameof(MqttClient.Password))]
    [PropertyEditor(typeof(ZipatoClient), nameof(ZipatoClient.Password))]
    [PropertyEditor(typeof(CrestronController), nameof(CrestronController.Passcode))]
    [PropertyEditor(typeof(NestThermostat), nameof(NestThermostat.Password))]
    [PropertyEditor(typeof(SmartThingsHub), nameof(SmartThingsHub.AccessToken))]
    [PropertyEditor(typeof(VeraController), nameof(VeraController.Password))]
    [PropertyEditor(typeof(KasaClient), nameof(KasaClient.Password))]
    [PropertyEditor(typeof(TuyaClient), nameof(TuyaClient.Password))]
    [PropertyEditor(typeof(HeosClient), nameof(HeosClient.Password))]
    [PropertyEditor(typeof(DoorBird), nameof(DoorBird.Password))]
    [PropertyEditor(typeof(AlveMex.Data.Onvif), nameof(AlveMex.Data.Onvif.Password))]
    public partial class UnencryptedPasswordEditor : ContentControl
    {
        // Null whenever the DataContext is of any other type, which blocks writes in
        // PasswordBox_LostFocus.
        private global::App.Converters.PropertyEditorControl propertyItem;
        // Used only as the second guard for writing back; its members are never read.
        private BaseDeviceSource device = null;

        public UnencryptedPasswordEditor()
        {
            InitializeComponent();
        }

        private void ContentControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            propertyItem = DataContext as global::App.Converters.PropertyEditorControl;
            if (propertyItem != null)
            {
                device = propertyItem.GetBoundEditor().SelectedObject as BaseDeviceSource;
                // A value that is not a string becomes null here rather than its text form.
                PasswordBox.Password = propertyItem.Value as string;
            }
            else
            {
                // propertyItem is already null on this path, so both guards fail until a valid
                // context arrives.
                device = null;
            }
        }

        private void PasswordBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (propertyItem != null && device != null)
            {
                propertyItem.Value = PasswordBox.Password;
            }
        }

        private void PasswordBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Raising LostFocusEvent on the box runs the lost-focus handlers, including the
            // write-back, without moving focus.
            if (e.Key == Key.Enter)
            {
                ((PasswordBox)sender).RaiseEvent(new RoutedEventArgs(LostFocusEvent));
            }
        }
    }
}
