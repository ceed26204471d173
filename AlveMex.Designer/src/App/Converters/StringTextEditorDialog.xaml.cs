/*
 * Code-behind for a tool window that edits a string in an editor control and reports OK or Cancel
 * through DialogResult.
 */
using ICSharpCode.AvalonEdit.Highlighting;
using System.Windows;

namespace App.Converters
{
    /// <summary>
    /// Interaction logic for StringTextEditorDialog.xaml
    /// </summary>
    public sealed partial class TextEditDialog : ToolWindowBase
    {
        public TextEditDialog()
        {
            InitializeComponent();
        }

        public string Text
        {
            // Text reads and writes the editor control directly, with no separate backing field.
            get => Editor.Text;
            set => Editor.Text = value;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            // Help only shows a message box and leaves DialogResult unset.
            MessageBox.Show(StringTable.GetString(1892160799), StringTable.GetString(1892158217), MessageBoxButton.OK);
        }
    }
}
