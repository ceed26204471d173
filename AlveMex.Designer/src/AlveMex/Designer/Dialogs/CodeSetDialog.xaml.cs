/*
 * A modal text editor for a code set: Text reads and writes the editor's content directly, OK and
 * Cancel only set DialogResult, and the import button only shows a message pointing to another
 * menu option.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.WpfDesign;
using ICSharpCode.WpfDesign.Designer;
using ICSharpCode.WpfDesign.PropertyGrid;
using AlveMex.Designer.Controls;
using System.ComponentModel;
using AlveMex.Controls;

namespace AlveMex.Designer.Dialogs
{
    public partial class CodeSetDialog : DialogWindow
    {
        public CodeSetDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Text is not buffered, so after the dialog closes it returns the editor's content whether
        /// OK or Cancel was pressed.
        /// </summary>
        public String Text { get { return TextEditor.Text; } set { TextEditor.Text = value; } }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void importGcCodeSetButton_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("The Designer now has built-in integration with the Global Caché IR Database.  To setup a new IR device, please use the 'Add Device' right-click menu option on the source (GlobalCacheClient).", "AlveMex");
        }
    }
}
