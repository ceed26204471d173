/*
 * Shows a modal text-input window and returns the entered text, or null when it closes any other
 * way than through the accept button. The static ShowDialog builds a fresh instance each time. It
 * fills the text box with the given placeholder and hides any button whose caption is null or
 * empty.
 */
using System.Windows;

namespace AlveMex.Dialogs
{
    /// <summary>
    /// Interaction logic for InputDialog.xaml
    /// </summary>
    public partial class InputDialog : Window
    {
        public InputDialog()
        {
            InitializeComponent();
        }

        public string Input { get => inputTextBox.Text; }

        public static string? ShowDialog(string title, string placeHolder, string? accept, string? cancel)
        {
            const bool userInput = true;

            var dlg = new InputDialog();

            dlg.Title = title;

            // The placeholder is written into the text box itself, so accepting without edits
            // returns it unchanged.
            dlg.inputTextBox.Text = placeHolder;

            dlg.messageTextBlock.Text = string.Empty;

            dlg.acceptButton.Visibility = string.IsNullOrEmpty(accept) ? Visibility.Collapsed : Visibility.Visible;
            dlg.cancelButton.Visibility = string.IsNullOrEmpty(cancel) ? Visibility.Collapsed : Visibility.Visible;

            dlg.acceptButton.Content = accept;
            dlg.cancelButton.Content = cancel;

            var result = dlg.ShowDialog();

            // ShowDialog returns bool?, so a false result (cancel) and a null result (window
            // closed) both give null.
            return result == userInput ? dlg.Input : null;
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
