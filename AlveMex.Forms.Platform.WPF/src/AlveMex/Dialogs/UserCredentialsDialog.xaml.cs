/*
 * Modal login window that passes the entered username and password to a caller-supplied async
 * handler. It closes with a true result only when that handler completes without throwing. Any
 * exception keeps the window open and shows a login error message box.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace AlveMex.Dialogs
{
    /// <summary>
    /// Interaction logic for UserCredentialsDialog.xaml
    /// </summary>
    public partial class UserCredentialsDialog : Window
    {
        public UserCredentialsDialog(Func<string, string, CancellationToken, Task> usernameCodeHandler)
        {
            InitializeComponent();

            UsernameCodeHandler = usernameCodeHandler;
        }

        public string Username { get => usernameTextBox.Text; }
        public string Password { get => passwordBox.Password; }
        public Func<string, string, CancellationToken, Task> UsernameCodeHandler { get; }

        /// <summary>
        /// async void because this is an event handler. Awaiting keeps the window responsive while
        /// the handler runs, and DialogResult is set only after the handler finishes successfully.
        /// </summary>
        private async void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await UsernameCodeHandler(Username, Password, CancellationToken.None);
                DialogResult = true;
            }
            catch (Exception)
            {
                MessageBox.Show("Wrong username or password", "Login Error", MessageBoxButton.OK);
            }
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
