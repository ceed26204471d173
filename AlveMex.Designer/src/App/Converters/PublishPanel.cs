/*
 * A WPF user control that lets the user pick where the project publishes (FTP, a portable device
 * folder or a local target) and then publishes at once. Every handler works on the AppViewModel
 * taken from DataContext. Each handler first writes the chosen destination into the project, then
 * calls UpdateQuickPublishStatus, then QuickPublish. The FTP and device paths change nothing when
 * their dialog returns anything but true.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using AlveMex;
using AlveMex.Data;
using AlveMex.PortableDevices;

namespace App.Converters;

/// <summary>
/// Interaction logic for DeploymentControl.xaml
/// </summary>
public sealed partial class PublishPanel : UserControl
{
    public PublishPanel()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The cast throws if DataContext is some other type, and every handler depends on it.
    /// </summary>
    private AppViewModel GetViewModel()
    {
        return (AppViewModel)DataContext;
    }

    private void OnQuickPublishClick(object sender, RoutedEventArgs e)
    {
        GetViewModel().QuickPublish();
    }

    private void OnFtpPublishClick(object sender, RoutedEventArgs e)
    {
        var expected = true;
        // Settings are copied into a separate object so the dialog edits a copy, and the project
        // is only written back on confirmation.
        var settings = new FtpSettings(GetViewModel());
        settings.FtpUrl = GetViewModel().Project.FtpUrl;
        settings.FtpUsername = GetViewModel().Project.FtpUsername;
        settings.FtpPassword = GetViewModel().Project.FtpPassword;
        settings.FtpTls = GetViewModel().Project.FtpTls;

        var result = new ProjectSettingsDialog(settings, null)
        {
            Title = "AlveMex Designer",
            Owner = Application.Current.MainWindow
        }.ShowEditor(new string[0]);
        // ShowEditor's result must equal true, so cancelling leaves the project's FTP values
        // untouched.
        if (result == expected)
        {
            // An empty or null URL falls back to the Device location. For example, clearing the
            // URL field and confirming sets Device instead of FTP.
            GetViewModel().Project.PublishSettings.Location = string.IsNullOrEmpty(settings.FtpUrl)
                ? PublishLocation.Device
                : PublishLocation.FTP;
            GetViewModel().Project.FtpUrl = settings.FtpUrl;
            GetViewModel().Project.FtpUsername = settings.FtpUsername;
            GetViewModel().Project.FtpPassword = settings.FtpPassword;
            GetViewModel().Project.FtpTls = settings.FtpTls;
            GetViewModel().UpdateQuickPublishStatus();
            GetViewModel().QuickPublish();
        }
    }

    private void OnDevicePublishClick(object sender, RoutedEventArgs e)
    {
        var expected = true;
        var picker = new PortableDeviceFolderPicker();
        picker.Owner = Application.Current.MainWindow;
        var result = picker.ShowDialog();
        // ShowDialog returns bool?, so both false and null count as cancelled.
        if (result == expected)
        {
            GetViewModel().Project.PublishSettings.Location = PublishLocation.WPD;
            GetViewModel().Project.PublishSettings.WpdDeviceID = picker.DeviceID;
            GetViewModel().Project.PublishSettings.WpdDeviceName = picker.DeviceName;
            GetViewModel().Project.PublishSettings.WpdPath = picker.Path;
            GetViewModel().UpdateQuickPublishStatus();
            GetViewModel().QuickPublish();
        }
    }

    private void OnLocalPublishClick(object sender, RoutedEventArgs e)
    {
        GetViewModel().Project.PublishSettings.Location = PublishLocation.Local;
        // Choosing local publishing clears the stored device ID, name and path.
        GetViewModel().Project.PublishSettings.WpdDeviceID = null;
        GetViewModel().Project.PublishSettings.WpdDeviceName = null;
        GetViewModel().Project.PublishSettings.WpdPath = null;
        GetViewModel().UpdateQuickPublishStatus();
        GetViewModel().QuickPublish();
    }

    private void OnHyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
    {
        // UseShellExecute = true makes the URL open with the system's default handler instead of
        // being run as an executable path.
        Process.Start(new ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
    }

    private void OnFeedbackClick(object sender, RoutedEventArgs e)
    {
        LinkOpener.OpenFeedback();
    }
}
