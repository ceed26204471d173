/*
 * Publishes the saved project file to the destination chosen in the project's publish settings.
 * QuickPublish first makes sure the project is saved, asking the user unless a stored setting says
 * to always save, and stops if the user declines or saving fails. It then dispatches on the
 * publish location. An FTP target receives the file by an FTP STOR upload, and a portable device
 * receives a copy through PortableDeviceManager. The Windows app target gets a local copy, which
 * is opened through the shell once running OnScreenRemote processes have been stopped.
 */
using System.IO;
using System.Net;
using System.Windows;
using App.Converters;
using AlveMex.Data;
using AlveMex.Designer.Properties;
using AlveMex.PortableDevices;
using IOPath = System.IO.Path;

namespace AlveMex
{
    public class PublishManager
    {
        /// <summary>
        /// Every publish path reads the project, its publish settings and the saved file path from
        /// this view model.
        /// </summary>
        public PublishManager(AppViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        private AppViewModel ViewModel { get; set; }

        public void QuickPublish()
        {
            // When the setting is already on, the prompt is skipped and the project is saved
            // directly.
            if (!Designer.Properties.Settings.Default.AlwaysSaveWhenPublishing)
            {
                var saveMessage = new MessageDialog
                {
                    Owner = Application.Current.MainWindow
                };

                saveMessage.SetMessageText("You must save the changes to your project before you can publish it. Are you sure you want to save and publish?");
                saveMessage.SetOptionText(StringTable.GetString(1892178194));

                bool? messageResult = saveMessage.ShowDialog();

                // Only an explicit true continues; false or null returns without saving or
                // publishing.
                if (messageResult == true)
                {
                    // A checked box turns the setting on, so later calls skip this prompt.
                    Designer.Properties.Settings.Default.AlwaysSaveWhenPublishing = saveMessage.IsChecked;
                }
                else
                {
                    return;
                }
            }

            // Every target reads the file at FullProjectName, so a Save that reports false stops
            // publishing here.
            if (!ViewModel.Save())
                return;

            // A location not listed here falls through without publishing anything.
            switch (ViewModel.Project.PublishSettings.Location)
            {
                case PublishLocation.Ftp:
                    PublishTvFtp();
                    return;
                case PublishLocation.Wpd:
                    PublishTvUsb();
                    return;
                case PublishLocation.WindowsApp:
                    PublishOnScreenRemoteWindowsLocal();
                    break;
            }
        }

        private void PublishOnScreenRemoteWindowsLocal()
        {
            var procs = System.Diagnostics.Process.GetProcessesByName("OnScreenRemote");
            // Each running OnScreenRemote process gets up to 3000 ms to exit and is killed if it
            // is still running before the publish file is overwritten.
            foreach (var proc in procs)
            {
                System.Diagnostics.Process.Start("taskkill.exe");
                proc.WaitForExit(3000);
                if (!proc.HasExited)
                    proc.Kill();
            }

            // Overwrite is true, so an earlier published copy is replaced.
            File.Copy(ViewModel.FullProjectName, AppViewModel.WindowsAppPublishFileName, true);
            // A document opens through the shell (its associated program).
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(AppViewModel.WindowsAppPublishFileName) { UseShellExecute = true });
        }

        /// <summary>
        /// Because this is async void, QuickPublish returns at the first await without waiting for
        /// the copy. Exceptions must therefore be caught inside this method, which the catch-all
        /// does.
        /// </summary>
        private async void PublishTvUsb()
        {
            var deviceName = ViewModel.Project.PublishSettings.WpdDeviceName;
            var deviceId = ViewModel.Project.PublishSettings.WpdDeviceID;
            var devicePath = ViewModel.Project.PublishSettings.WpdPath;
            var fileName = ViewModel.FullProjectName;
            try
            {
                // Copies the saved file to the configured path on the device identified by
                // WpdDeviceID. The device name is used only in the error message.
                await PortableDeviceManager.CopyFileToDevice(deviceId, devicePath, ViewModel.FullProjectName);

                MessageBox.Show("Successfully copied data file to TV.", "Publish", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch
            {
                MessageBox.Show($"Unable to copy data file to '{deviceName}' to path '{devicePath}'.", "Publish", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void PublishTvFtp()
        {
            try
            {
                // The whole file is read into memory so that its length can be set as
                // ContentLength before the upload.
                var file = File.ReadAllBytes(ViewModel.FullProjectName);
                var request = (FtpWebRequest)WebRequest.Create(new System.Uri(ViewModel.Project.FtpUrl));
                // STOR writes the uploaded bytes to the path given in FtpUrl.
                request.Method = "STOR";
                request.EnableSsl = ViewModel.Project.FtpTls;
                // Credentials are set only when a user name exists; otherwise FtpWebRequest uses
                // its default anonymous login.
                if (!string.IsNullOrEmpty(ViewModel.Project.FtpUsername))
                {
                    var password = ViewModel.Project.FtpPassword;
                    try
                    {
                        password = Cryptography.Crypto.DecryptString(password);
                    }
                    catch
                    {
                        // If didn't work, then unencrypted or from another computer
                        ViewModel.Project.FtpPassword = Cryptography.Crypto.EncryptString(password);
                    }
                    // If decryption failed, password still holds the stored text as read, and that
                    // text is what gets sent.
                    request.Credentials = new NetworkCredential(ViewModel.Project.FtpUsername, password);
                }
                request.ContentLength = file.Length;
                // The request stream is disposed before GetResponse, so the upload finishes before
                // the server's final status is read.
                using (var requestStream = request.GetRequestStream())
                    requestStream.Write(file, 0, file.Length);
                // Success is only written to the console, and no message box is shown.
                using (var response = (FtpWebResponse)request.GetResponse())
                    System.Console.WriteLine("Upload File Complete, status " + response.StatusDescription);
            }
            catch (System.Exception ex)
            {
                // An exception from reading the file, building the request or the transfer is
                // shown to the user with its message text.
                MessageBox.Show(Application.Current.MainWindow, ex.Message, "Publish", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
