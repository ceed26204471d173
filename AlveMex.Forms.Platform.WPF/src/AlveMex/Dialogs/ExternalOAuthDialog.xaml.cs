/*
 * Opens a URL with the system's default handler and then shows a modal window, owned by the main
 * window, in which the user types a code. Code holds the typed text only after OK is pressed;
 * otherwise it stays empty.
 */
using System.Diagnostics;
using System.Windows;

namespace AlveMex.Dialogs
{
    /// <summary>
    /// Interaction logic for ExternalOAuthDialog.xaml
    /// </summary>
    public partial class ExternalOAuthDialog : Window
    {
        string code;

        public string Code { get => code; }

        public ExternalOAuthDialog()
        {
            InitializeComponent();

            code = string.Empty;
        }

        public bool? ShowDialog(string url)
        {
            Owner = Application.Current.MainWindow;

            using Process process = new Process();
            // UseShellExecute lets the shell choose the program that handles the URL, instead of
            // trying to run the URL as an executable.
            process.StartInfo = new ProcessStartInfo(url) { UseShellExecute = true };
            process.Start();

            // The URL is opened first because the modal call blocks until OK or Cancel sets
            // DialogResult.
            return ShowDialog();
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            code = codeTextBox.Text;
            DialogResult = true;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
