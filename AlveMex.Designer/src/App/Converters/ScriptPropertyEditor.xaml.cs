/*
 * Provides a property-grid editor for the script-valued properties and types named in its
 * attributes. Its edit button opens the script dialog preloaded with the current value and writes
 * the edited text back only when the dialog returns true. The bound DataContext, either a property
 * node or an editor control, decides where the value is read and written.
 */
using System;
using System.Windows;
using AlveMex.Controls;
using AlveMex.Data;
using ICSharpCode.WpfDesign.PropertyGrid;

namespace App.Converters
{
    [PropertyEditor(typeof(AlveMex.Data.X.ScriptAction), "Script")]
    [PropertyEditor(typeof(BaseDeviceVariable), "ValueChanged")]
    [PropertyEditor(typeof(AlveMex.Data.TcpClient), "MessageReceived")]
    [TypeEditor(typeof(AlveMex.Controls.Script))]
    [PropertyEditor(typeof(AlveMex.Data.ScriptAction), "Script")]
    public sealed partial class ScriptPropertyEditor : PropertyEditorBase
    {
        public ScriptPropertyEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the current value as text from whichever of the two supported contexts is bound; a
        /// null value yields null, and any other context throws.
        /// </summary>
        private string GetScriptText()
        {
            if (DataContext is PropertyNode node)
            {
                return node.Value?.ToString();
            }

            if (DataContext is PropertyEditorControl d)
            {
                return d.Value?.ToString();
            }

            throw new ArgumentNullException();
        }

        private void SetScriptText(string text)
        {
            if (DataContext is PropertyNode node)
            {
                // PropertyNode values are wrapped in a Script, while PropertyEditorControl values
                // below are stored as the plain string.
                node.Value = new AlveMex.Controls.Script(text);
            }
            else if (DataContext is PropertyEditorControl d)
            {
                d.Value = text;
            }
            else
            {
                throw new ArgumentNullException();
            }
        }

        private void OnEditButtonClick(object sender, RoutedEventArgs e)
        {
            var ok = true;

            var dialog = new ScriptEditorWindow
            {
                Owner = Application.Current.MainWindow,
                Text = GetScriptText(),
            };
            var dialogResult = dialog.ShowDialog();

            // ShowDialog blocks until the dialog closes, and only a true result from Save writes
            // the text back, so Cancel leaves the property unchanged.
            if (dialogResult == ok) SetScriptText(dialog.Text);
        }
    }
}
