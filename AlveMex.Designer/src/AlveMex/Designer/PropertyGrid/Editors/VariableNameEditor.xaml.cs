/*
 * Autocomplete combo box for property-grid fields that name a variable. Each time it gets focus it
 * points its suggestions at the app's current variable list, so variables added since the last
 * focus show up.
 */
using DotNetKit.Windows.Controls;
using AlveMex.Data;
using ICSharpCode.WpfDesign.PropertyGrid;

namespace AlveMex.Designer.PropertyGrid.Editors
{
    [PropertyEditor(typeof(VirtualDeviceVariable), nameof(VirtualDeviceVariable.MappingVariable))]
    [PropertyEditor(typeof(VirtualDeviceVariable), nameof(VirtualDeviceVariable.StatusVariable))]
    [PropertyEditor(typeof(VariableMapping), nameof(VariableMapping.VariableName))]
    [PropertyEditor(typeof(VariableAction), nameof(VariableAction.ActionVariable))]
    [PropertyEditor(typeof(VoiceCommand), nameof(VoiceCommand.CommandVariable))]
    public partial class VariableNameEditor : AutoCompleteComboBox
    {
        public VariableNameEditor(): base()
        {
            InitializeComponent();
            GotFocus += VariableNameEditor_GotFocus;
        }

        private void VariableNameEditor_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Assigns the shared collection itself rather than a snapshot, and reads
            // AppViewModel.Current again on every focus.
            ItemsSource = AppViewModel.Current.Variables;
        }
    }
}
