/*
 * Property grid editor that shows one string property of each device type listed in the attributes
 * through a PasswordBox. When the data context changes, it takes the grid node, keeps the grid's
 * selected object if it is a BaseDeviceSource, and loads the node's value into the box. Each
 * change in the box is written back to the node. Enter raises a lost-focus event on the box.
 */
using System.Windows;
using System.Windows.Controls;
using AlveMex.Data;
using ICSharpCode.WpfDesign.PropertyGrid;

namespace App.Converters
{
    [PropertyEditor(typeof(DoorBird), "Password")]
    [PropertyEditor(typeof(MqttClient), "Password")]
    [PropertyEditor(typeof(ZipatoClient), "Password")]
    [PropertyEditor(typeof(CrestronController), "Passcode")]
    [PropertyEditor(typeof(NestThermostat), "Password")]
    [PropertyEditor(typeof(SmartThingsHub), "AccessToken")]
    [PropertyEditor(typeof(KasaClient), "Password")]
    [PropertyEditor(typeof(HeosClient), "Password")]
    [PropertyEditor(typeof(TuyaClient), "Password")]
    [PropertyEditor(typeof(MyQGateway), "Password")]
    [PropertyEditor(typeof(ArloClient), "Password")]
    [PropertyEditor(typeof(LutronTelnetClient), "Password")]
    [PropertyEditor(typeof(FghcClient), "Password")]
    [PropertyEditor(typeof(VeraController), "Password")]
    [PropertyEditor(typeof(IPCamera), "Password")]
    [PropertyEditor(typeof(Onvif), "Password")]
    [PropertyEditor(typeof(PandoraRadio), "Password")]
    [PropertyEditor(typeof(Ewelink), "Password")]
    [PropertyEditor(typeof(HomeSeerClient), "Password")]
    [PropertyEditor(typeof(LightifyClient), "Password")]
    [PropertyEditor(typeof(Dropcam), "Password")]
    public sealed partial class PasswordEditor : ContentControl
    {
        /// <summary>
        /// _node is the property grid node being edited. _device is non-null only when the grid's
        /// selected object is a BaseDeviceSource.
        /// </summary>
        PropertyValueNode _node;
        BaseDeviceSource _device;

        public PasswordEditor()
        {
            InitializeComponent();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _node = this.DataContext as PropertyValueNode;

            if (_node is object)
            {
                _device = _node.GetPropertyGrid().SelectedObject as BaseDeviceSource;
                // A node value that is not a string loads into the box as null.
                passwordBox.Password = _node.Value as string;
            }
            else
            {
                _device = null;
            }
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // Changes reach the node only when both a node and a BaseDeviceSource selection exist;
            // otherwise typing changes no data.
            if (_node is object && _device is object)
            {
                _node.Value = passwordBox.Password;
            }
        }

        private void OnPasswordKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Enter raises the routed LostFocus event on the box without moving keyboard focus, so
            // lost-focus handlers run as if the user had left the field.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                ((PasswordBox)sender).RaiseEvent(new RoutedEventArgs(PasswordBox.LostFocusEvent));
            }
        }
    }
}
