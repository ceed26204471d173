/*
 * Talks to the project FTP server through AppManagerBase.Current.SendFtpRequestAsync, passing an
 * FTP command, a URL, a TLS flag, optional credentials, a callback that receives the response and
 * a timeout. The OpenProject overloads find .hrp project files. They then write the chosen URL,
 * TLS flag, credentials and edition flag into AppSettings, reset FtpFileTimeUtc to -1 and ask the
 * app manager to reload the current project. The customer-app path first downloads a per-user
 * User.config and checks its password before listing that user's folder. UpgradeFtpSettings
 * rewrites stored settings saved for the old host and decrypts the stored password.
 */
using AlveMex.Cryptography;
using AlveMex.Settings;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xamarin.Forms;

namespace AlveMex.App
{
    internal static class FtpService
    {
        internal const string AlveMexServer = "ftp://ftp.projecthost.example/";
        /// <summary>
        /// FTP command names passed through as the request method: RETR downloads a file, NLST
        /// lists the names in a directory and MDTM returns a file's modification time.
        /// </summary>
        const string DownloadFile = "RETR";
        const string ListDirectory = "NLST";
        const string GetDateTimestamp = "MDTM";

        /// <summary>
        /// Reads the remote modification time first, then downloads the file and hands the response
        /// stream to ExtractStreamToProjectDirectory. It returns that time as a UTC Windows file
        /// time, or -1 when the timestamp callback never set it.
        /// </summary>
        public static async Task<long> DownloadAndExtractAsync(string url, bool enableSsl, string user, string password)
        {
            long timeUtc = await GetFileTimeUtc(url, enableSsl, user, password);

            // A null or empty user means the request is sent with null credentials rather than an
            // empty login.
            NetworkCredential credentials = !String.IsNullOrEmpty(user) ?
                new NetworkCredential(user, password) : null;

            // Passes -1 where the other requests in this class pass a millisecond timeout such as
            // 7500 or 15000.
            await AppManagerBase.Current.SendFtpRequestAsync(DownloadFile, url, enableSsl, credentials, (x) =>
            {
                return AppManagerBase.Current.ExtractStreamToProjectDirectory(x as Stream);
            }, -1);

            return timeUtc;
        }

        /// <summary>
        /// Sends MDTM and converts the response object, which ReadLastModified casts to DateTime,
        /// into a file time. The result stays -1 if the callback never assigns it, and OpenProject
        /// treats -1 as failure.
        /// </summary>
        public static async Task<long> GetFileTimeUtc(string url, bool enableSsl, string user, string password)
        {
            long fileTimeUtc = -1;

            NetworkCredential credentials = !String.IsNullOrEmpty(user) ?
                new NetworkCredential(user, password) : null;

            await AppManagerBase.Current.SendFtpRequestAsync(GetDateTimestamp, url, enableSsl, credentials, async (x) =>
            {
                fileTimeUtc = await ReadLastModified(x);
            }, 7500);

            return fileTimeUtc;
        }

        /// <summary>
        /// Switches to another project in the folder of the current FtpUrl by keeping everything
        /// before the last slash and appending project. For example, .../dir/a.hrp with project
        /// b.hrp gives .../dir/b.hrp.
        /// </summary>
        public static async Task OpenProject(string project)
        {
            string ftpUrl = AppSettings.FtpUrl;
            // A null FtpUrl, or one with no slash, yields -1, which is taken to mean no project
            // has been opened yet.
            int i = ftpUrl?.LastIndexOf("/") ?? -1;

            if (i == -1)
            {
                throw new Exception("You need to log in 1st");
            }

            string newFileUrl = ftpUrl.Substring(0, i) + "/" + project;

            var username = AppSettings.FtpUsername;
            var password = AppSettings.FtpPassword;
            bool enableSsl = AppSettings.FtpTls;

            // The timestamp request doubles as a check that the file exists, and settings are
            // changed only after it returns a real time.
            long lastModifiedTimeUtc = await GetFileTimeUtc(newFileUrl, enableSsl, username, password);

            if (lastModifiedTimeUtc == -1)
            {
                throw new Exception("Failed to read the timestamp from '" + project + "'");
            }

            // FtpFileTimeUtc is cleared to -1 so a time recorded for the previous file does not
            // carry over to the new URL.
            AppSettings.FtpFileTimeUtc = -1;
            AppSettings.FtpUrl = newFileUrl;

            await AppManagerBase.Current.ReloadCurrentProject(false);
        }

        /// <summary>
        /// Lists the directory at url and keeps the .hrp names. It opens one automatically only
        /// when autoSelect is set and exactly one exists; otherwise the user picks from an action
        /// sheet on page. IsBusy is set on entry, cleared before the sheet, and cleared again on
        /// any exception before rethrowing. A cancelled choice returns without saving anything.
        /// </summary>
        private static async Task OpenProject(Page page, string url, bool enableSsl, string username, string password,
            bool autoSelect, bool businessEdition)
        {
            string files = null;

            try
            {
                App.Current.Manager.IsBusy = true;

                try
                {
                    NetworkCredential credentials = new NetworkCredential(username, password);
                    // A trailing slash is added so NLST targets the directory itself. The callback
                    // stores the whole listing text in files.
                    await Task.Run(() => AppManagerBase.Current.SendFtpRequestAsync(
                        ListDirectory, url + "/", enableSsl, credentials, async x => files = await ReadStream(x as Stream), 15000));
                }
                catch (Exception ex)
                {
                    // WebException is matched by type name and read through dynamic so a login
                    // failure or a connection failure becomes a readable message. Any other error
                    // is rethrown unchanged.
                    if (ex.GetType().Name == "WebException")
                    {
                        dynamic webException = ex;
                        dynamic response = webException.Response;

                        if (response != null)
                        {
                            dynamic statusCode = response.StatusCode;

                            // The status is compared as an int only when it is an enum value.
                            if (statusCode is Enum && (int)statusCode == (int)FtpStatusCode.NotLoggedIn)
                            {
                                throw new Exception("Username or password is incorrect.");
                            }
                        }

                        if ((int)webException.Status == (int)WebExceptionStatus.ConnectFailure)
                        {
                            throw new Exception("Failed to connect. Please check your internet connection.");
                        }
                    }

                    throw;
                }

                // Splits on any line-ending style. The filter below drops names without a
                // case-insensitive .hrp suffix, so blank lines are dropped too, and the rest are
                // sorted.
                var items = Regex.Split(files, "\r\n|\r|\n");

                string[] projects = items.Where(x => x?.ToLower().EndsWith(".hrp") ?? false).OrderBy(y => y).ToArray();

                App.Current.Manager.IsBusy = false;

                if (projects.Length == 0)
                {
                    throw new Exception("No project files found!");
                }

                string fileName;

                if (projects.Length == 1 && autoSelect)
                {
                    fileName = projects.FirstOrDefault();
                }
                else
                {
                    string select = await page.DisplayActionSheet(
                        "Which file would you like to open?", "Cancel", null, projects);

                    // Cancel or dismissing the sheet yields a value not in projects, so the method
                    // returns with the settings untouched.
                    if (projects.Contains(select))
                    {
                        fileName = select;
                    }
                    else
                    {
                        return;
                    }
                }

                // Settings are written only after a file has been chosen, so a failed listing or a
                // cancel leaves the previous project's settings in place.
                AppSettings.FtpFileTimeUtc = -1;
                AppSettings.FtpUrl = url + "/" + fileName;
                AppSettings.FtpTls = enableSsl;
                AppSettings.FtpUsername = username;
                AppSettings.FtpPassword = password;
                AppSettings.BusinessEdition = businessEdition;

                await AppManagerBase.Current.ReloadCurrentProject(false);
            }
            catch
            {
                App.Current.Manager.IsBusy = false;
                throw;
            }
        }

        /// <summary>
        /// The business edition always uses TLS against the FtpServer root and opens a lone project
        /// without asking.
        /// </summary>
        public static async Task OpenProjectForBusinessEdition(Page page, string username, string password)
        {
            await OpenProject(page, AppSettings.FtpServer, true, username, password, true, true);
        }

        /// <summary>
        /// Reopens the chooser for the folder of the current project with the saved credentials.
        /// autoSelect is false, so the list is always shown. It returns quietly if FtpUrl has no
        /// slash.
        /// </summary>
        public static async Task OpenProjectForCurrentUser(Page page)
        {
            string ftpUrl = AppSettings.FtpUrl;
            string username = AppSettings.FtpUsername;
            string password = AppSettings.FtpPassword;
            bool enableSsl = AppSettings.FtpTls;
            bool singleLogin = AppSettings.BusinessEdition;

            int i = ftpUrl.LastIndexOf("/");
            if (i == -1)
            {
                return;
            }

            string url = ftpUrl.Substring(0, i);
            await OpenProject(page, url, enableSsl, username, password, false, singleLogin);
        }

        /// <summary>
        /// Each customer app uses one shared FTP account chosen by app name. The typed user name
        /// selects a subfolder under FtpServer whose User.config holds the password the user must
        /// enter. Unknown app names throw NotSupportedException.
        /// </summary>
        public static async Task OpenProjectForCustomerApp(Page page, string user, string password)
        {
            try
            {
                App.Current.Manager.IsBusy = true;

                string ftpUser;
                string ftpPassword;

                switch (AppManagerBase.Current.AppName)
                {
                    case AppName.PrilaVia:
                        ftpUser = "tenant-alpha";
                        ftpPassword = "<FTP_PASSWORD_ALPHA>";
                        break;
                    case AppName.Ralvozo:
                        ftpUser = "tenant-beta";
                        ftpPassword = "<FTP_PASSWORD_BETA>";
                        break;
                    case AppName.QuaroRex:
                        ftpUser = "tenant-gamma";
                        ftpPassword = "<FTP_PASSWORD_GAMMA>";
                        break;
                    default:
                        throw new NotSupportedException();
                }

                NetworkCredential credentials = new NetworkCredential(ftpUser, ftpPassword);

                // user is appended directly to FtpServer with no separator added.
                string url = AppSettings.FtpServer + user;

                string userConfig = null;

                try
                {
                    await Task.Run(() => AppManagerBase.Current.SendFtpRequestAsync(
                        DownloadFile, url + "/User.config", true, credentials,
                        async (x) => userConfig = await ReadStream(x as Stream), 7500));
                }
                catch (Exception ex)
                {
                    if (ex.GetType().Name == "WebException")
                    {
                        dynamic webException = ex;
                        dynamic response = webException.Response;

                        if (response != null)
                        {
                            dynamic statusCode = response.StatusCode;

                            // A file-unavailable status here is reported as an unknown user
                            // account, since the per-user User.config could not be fetched.
                            if (statusCode is Enum && (int)statusCode == (int)FtpStatusCode.ActionNotTakenFileUnavailable)
                            {
                                throw new Exception("Couldn't find user account.");
                            }
                        }

                        if ((int)webException.Status == (int)WebExceptionStatus.ConnectFailure)
                        {
                            throw new Exception("Failed to connect. Please check your internet connection.");
                        }
                    }

                    throw;
                }

                var doc = XDocument.Parse(userConfig);

                // The configuration/password element is compared with the typed password exactly,
                // so the comparison is case-sensitive.
                string configPassword = doc.Element("configuration").Element("password").Value;
                if (configPassword != password)
                {
                    throw new Exception("That password is incorrect. Try again.");
                }

                // The shared app account, not the typed user name, is what OpenProject saves as
                // FtpUsername.
                await OpenProject(
                    page, url, true, ftpUser, ftpPassword, true, false);
            }
            catch
            {
                App.Current.Manager.IsBusy = false;
                throw;
            }
        }

        /// <summary>
        /// Expects the MDTM response as a boxed DateTime. ToFileTimeUtc turns it into
        /// 100-nanosecond ticks since 1601 UTC.
        /// </summary>
        static async Task<long> ReadLastModified(object response)
        {
            return ((DateTime)response).ToFileTimeUtc();
        }

        /// <summary>
        /// Reads the whole response as text; disposing the reader also disposes stream.
        /// </summary>
        static async Task<string> ReadStream(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream))
            {
                return await reader.ReadToEndAsync();
            }
        }

        /// <summary>
        /// For ftp changes due to the move to the new ftp host
        /// </summary>
        public static void UpgradeFtpSettings()
        {
            string url = AppSettings.FtpUrl;

            // Only URLs on the old host are rewritten: TLS is switched on and the host prefix is
            // replaced by FtpServer, keeping the path after it.
            if (url.StartsWith("ftp://projecthost.example/"))
            {
                AppSettings.FtpTls = true;
                AppSettings.FtpUrl = url.Replace("ftp://projecthost.example/", AppSettings.FtpServer);

                // One legacy account name is mapped to its current name and password.
                if (AppSettings.FtpUsername == "tenant-gamma-legacy")
                {
                    AppSettings.FtpUsername = "tenant-gamma";
                    AppSettings.FtpPassword = "<FTP_PASSWORD_GAMMA>";
                }
            }

            // Tries to decrypt the stored password; if decryption throws, the stored value is kept
            // as it is.
            if (!String.IsNullOrEmpty(AppSettings.FtpPassword))
            {
                try
                {
                    AppSettings.FtpPassword = Crypto.DecryptString(AppSettings.FtpPassword);
                }
                catch { }
            }
        }
    }
}
