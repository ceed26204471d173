/*
 * Code-behind for a modal script dialog: Text reads and writes the editor, and Save or Cancel
 * close it with a true or false result.
 */
using System.Windows;

namespace App.Converters
{
    public sealed partial class ScriptEditorWindow : ToolWindowBase
    {
        public ScriptEditorWindow()
        {
            InitializeComponent();
        }

        public string Text
        {
            get => Editor.Text;
            set => Editor.Text = value;
        }

        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            // In WPF, setting DialogResult also closes the dialog.
            DialogResult = true;
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
