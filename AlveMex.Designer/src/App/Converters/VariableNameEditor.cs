/*
 * Combo box editor for the listed variable-name properties, offering the app's variables as
 * choices.
 */
using System.Windows;
using AlveMex;
using AlveMex.Data;
using ICSharpCode.WpfDesign.PropertyGrid;

namespace App.Converters
{
    [PropertyEditor(typeof(VoiceCommand), "CommandVariable")]
    [PropertyEditor(typeof(VariableAction), "ActionVariable")]
    [PropertyEditor(typeof(VariableMapping), "VariableName")]
    [PropertyEditor(typeof(VirtualDeviceVariable), "MappingVariable")]
    [PropertyEditor(typeof(VirtualDeviceVariable), "StatusVariable")]
    public sealed partial class VariableNameEditor : ComboBoxBase
    {
        public VariableNameEditor()
        {
            InitializeComponent();
            this.GotFocus += OnGotFocus;
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            // The list is reassigned on every focus, so variables added since the last focus show
            // up.
            ItemsSource = AppViewModel.Current.Variables;
        }
    }
}
