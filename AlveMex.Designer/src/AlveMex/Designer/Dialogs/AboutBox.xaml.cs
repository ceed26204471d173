/*
 * Modal about dialog owned by the main window. It fills the labels, can be dragged with the left
 * button, closes with a true result on OK, and opens hyperlinks in the shell's default handler.
 */
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Navigation;

namespace AlveMex.Designer.Dialogs;

public partial class AboutBox : Window
{
    public AboutBox()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        Title = "About AlveMex Designer";
        labelProductName.Text = "AlveMex Designer";
        labelVersion.Text = string.Format("Version {0}", Xamarin.Essentials.AppInfo.VersionString);
        labelCopyright.Text = "Copyright ©  2022";
    }

    void HandleMouseLeftButtonDown(object sender, MouseButtonEventArgs eventArgs)
    {
        if (eventArgs.ChangedButton == MouseButton.Left)
        {
            DragMove();
        }
    }

    void HandleOkButtonClick(object sender, RoutedEventArgs e)
    {
        // Setting DialogResult on a window shown with ShowDialog closes it, and ShowDialog returns
        // true.
        DialogResult = true;
    }

    void HandleRequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
        e.Handled = true;
    }
}
