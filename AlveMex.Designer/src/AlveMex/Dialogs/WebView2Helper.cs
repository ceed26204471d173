using System.Diagnostics;
using System.Windows;
using Microsoft.Web.WebView2.Core;

namespace AlveMex
{
    /// <summary>
    /// The sign-in dialogs show the provider's page in WebView2, which needs the WebView2 Runtime
    /// installed on the machine.
    /// </summary>
    public static class WebView2Helper
    {
        const string RuntimeDownloadUrl = "https://developer.microsoft.com/microsoft-edge/webview2/";

        public static bool IsInstalled()
        {
            try
            {
                return !string.IsNullOrEmpty(CoreWebView2Environment.GetAvailableBrowserVersionString());
            }
            catch (WebView2RuntimeNotFoundException)
            {
                return false;
            }
        }

        /// <summary>Tells that the runtime is missing and offers to open its download page.</summary>
        public static void ShowInstallMessage()
        {
            var result = MessageBox.Show(Application.Current?.MainWindow,
                "Signing in needs the Microsoft Edge WebView2 Runtime, which is not installed. Open its download page?",
                "WebView2 Runtime", MessageBoxButton.YesNo, MessageBoxImage.Information);
            if (result == MessageBoxResult.Yes)
                Process.Start(new ProcessStartInfo { FileName = RuntimeDownloadUrl, UseShellExecute = true });
        }
    }
}
