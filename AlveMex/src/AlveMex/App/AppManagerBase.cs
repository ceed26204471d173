using AlveMex.App.Pages;
using AlveMex.Communication;
using AlveMex.Data;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using AppPreferences = AlveMex.Settings.AppSettings;
using Page = Xamarin.Forms.Page;
using Device = Xamarin.Forms.Device;
using TabbedPage = Xamarin.Forms.TabbedPage;

namespace AlveMex.App
{
    /// <summary>
    /// The platform's part of the app (AndroidAppManager on the phone, Helpers in the designer):
    /// dialogs, files, http handlers, shortcuts. The base holds the project loading and the
    /// mobile defaults.
    /// </summary>
    internal abstract partial class AppManagerBase : IAppManager
    {
        /// <summary>
        /// The accent colour of a project that has no designer settings.
        /// </summary>
        private const string DefaultAccentColor = "#FF0078D7";

        private bool _isBusy;
        private string _displayOrientation = "Portrait";
        private Dictionary<string, Interactivity.SceneController> _scenes = new Dictionary<string, Interactivity.SceneController>();

        public static AppManagerBase Current { get; internal set; }

        protected AppManagerBase()
        {
            Current = this;
            AppScriptWrapper = new AppWrapperBase();
            EventControllerAppWrapper = new EventControllerAppWrapper();
            PinnedShortcuts = new List<Shortcut>();
        }

        #region Platform members (overridden by both platforms)

        public abstract string PackageName { get; }
        public abstract X509Certificate2 CreateCertificateWithPrivateKey(X509Certificate2 certificate, RSA privateKey);
        public abstract IImageManager CreateImageManager();
        public abstract Task SendFtpRequestAsync(string method, string url, bool enableSsl, NetworkCredential credentials, Func<object, Task> responseHandler, int timeout = -1);
        public abstract Task DeleteCookies(string uri);
        public abstract HttpMessageHandler CreateNativeHttpClientHandler(NetworkCredential credentials, bool useCookies, bool allowAutoRedirect, bool ignoreCertificateErrors, TimeSpan timeout);
        protected abstract string GetProjectPath();
        public abstract Task<bool> DisplayFormsAlert(string title, string accept, string cancel, VisualElement formsElement);
        public abstract Task<string> DisplayInputAlert(string title, string placeHolder, string accept, string cancel);
        public abstract Task<bool?> DisplayAlert(string title, string message, string accept, string cancel);
        public abstract void DisplayToast(string text);
        public abstract double GetDpiX();
        public abstract double GetDpiY();
        public abstract Task<IEnumerable<string>> GetPinnedShortcutUrls();
        public abstract Task<bool> PinShortcut(string title, ExtendedFileImageSource icon, string url);
        public abstract Task<bool> UnpinShortcut(string name, string url);
        protected abstract void SetDeviceOrientation(MobileDeviceOrientation orientation);
        protected abstract void SetTheme();
        public abstract void UpdateBackgroundImage(ExtendedFileImageSource image);
        public abstract void UpdateStatusBarVisibility(bool isVisible);
        public abstract void UpdateNavigationBarVisibility(bool isVisible);
        public abstract Task ConvertTextToAudio(string text, string filePath, CancellationToken cancellationToken);
        public abstract Task PlayAudio(Stream stream, CancellationToken cancellationToken);
        public abstract Task<bool> PurchaseLicense(string productId);

        #endregion

        #region Platform members with a mobile default

        public virtual Type GetWebSocketType()
        {
            return typeof(System.Net.WebSockets.ClientWebSocket);
        }

        public virtual string Manufacturer => string.Empty;

        public virtual string GetDeviceManufacturer()
        {
            return Manufacturer;
        }

        protected virtual void OpenAlexaVoiceService()
        {
        }

        public virtual void ClearImageCache()
        {
        }

        protected virtual Task OpenUriProtected(Uri uri)
        {
            return Xamarin.Essentials.Launcher.OpenAsync(uri);
        }

        public virtual void SetScreenBrightness(float brightness)
        {
        }

        public virtual float GetScreenBrightness()
        {
            return -1;
        }

        public virtual bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; }
        }

        public virtual void DisposeRenderer(VisualElement element)
        {
        }

        public virtual string DisplayOrientation => _displayOrientation;

        public virtual void LogMessage(string message)
        {
            System.Diagnostics.Debug.WriteLine(message);
        }

        /// <summary>
        /// Pushes the editor page and completes when it leaves the stack.
        /// </summary>
        public virtual async Task<EditorResult> ShowEditor(IEditor editor, EditorOptions options)
        {
            var page = new ObjectEditorPage(editor, options);
            await page.ShowDialog(true);
            return page.Result;
        }

        protected virtual CultureInfo GetRegionalFormatCulture()
        {
            return CultureInfo.CurrentCulture;
        }

        public virtual bool SupportsAlexaVoiceService => true;

        public virtual bool SaveDeviceSettingsForPastProjects()
        {
            return false;
        }

        public virtual bool IsDarkTheme()
        {
            return DesignerSettings.Current?.IsDarkBackground ?? true;
        }

        public virtual async Task<string> DisplayExternalOAuthDialog(string title, string url)
        {
            var page = new OAuthCodePage(title, url);
            await page.ShowDialog(true);
            return page.Code;
        }

        public virtual async Task<string> DisplayOAuthDialog(string title, string url, string redirectUrl, bool deleteCookies)
        {
            if (deleteCookies)
            {
                await DeleteCookies(url);
            }

            var page = new OAuthPage(title, url, redirectUrl);
            await page.ShowDialog(true);
            return page.Code;
        }

        protected virtual async Task<bool> DisplayUsernameDialog(string title, Func<string, string, CancellationToken, Task> usernameCodeHandler)
        {
            var page = new CredentialsPage(title, usernameCodeHandler);
            await page.ShowDialog(true);
            page.CancelRequests();
            return page.Saved;
        }

        #endregion

        #region State

        public MobileOS Platform
        {
            get
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        return MobileOS.Android;
                    case Device.iOS:
                        return MobileOS.iOS;
                    case "WPF":
                        return MobileOS.Windows;
                    default:
                        return MobileOS.Unknown;
                }
            }
        }

        public AppWrapperBase AppScriptWrapper { get; }

        public EventControllerAppWrapper EventControllerAppWrapper { get; }

        public bool Loaded { get; set; }

        public bool PagesLoaded { get; private set; }

        public AppName AppName => AppName.AlveMex;

        public ICollection<Shortcut> PinnedShortcuts { get; private set; }

        public CultureInfo RegionalFormatCulture => GetRegionalFormatCulture();

        public string AccentColor => DesignerSettings.Current?.AccentColor ?? DefaultAccentColor;

        public string SettingsPassword => DesignerSettings.Current?.SettingsPassword;

        /// <summary>
        /// Set by the project file (Project.xml) of projects generated from device objects.
        /// </summary>
        public bool IsAutoGen => Project.Current?.IsAutoGen ?? false;

        public bool SupportsDeviceObjects => Project.Current?.SupportsDeviceObjects ?? true;

        public string CurrentBackgroundImage => BackgroundImageHelper.RootBackgroundImage;

        string IAppManager.GetProjectPath()
        {
            return GetProjectPath();
        }

        public string GetProjectImagesDirectory()
        {
            return Path.Combine(GetProjectPath(), "Resources");
        }

        public string GetProjectImagesPath()
        {
            return GetProjectImagesDirectory();
        }

        #endregion

        #region Dialogs and navigation

        public void ShowToast(string text)
        {
            if (DesignerSettings.Current?.HideToasts != true)
            {
                DisplayToast(text);
            }
        }

        public void SetIsBusy(bool isBusy)
        {
            IsBusy = isBusy;
        }

        public Task PushPage(Page page)
        {
            return App.Current.DetailPage.SafePushAsync(page, true);
        }

        public Task PopPage()
        {
            return App.Current.DetailPage.SafePopAsync();
        }

        public Task PopToRoot()
        {
            return App.Current.DetailPage.SafePopToRootAsync();
        }

        public Task<EditorResult> ShowEditorOnMain(IEditor editor, EditorOptions options)
        {
            var completion = new TaskCompletionSource<EditorResult>();

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    completion.SetResult(await ShowEditor(editor, options));
                }
                catch (Exception ex)
                {
                    completion.SetException(ex);
                }
            });

            return completion.Task;
        }

        public void OpenUriOnMainThread(string uri)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await OpenUriProtected(new Uri(uri));
                }
                catch (Exception ex)
                {
                    ShowToast(ex.Message);
                }
            });
        }

        public void OpenAlexa()
        {
            OpenAlexaVoiceService();
        }

        public Task<bool> RequestUsernameAndPassword(string title, Func<string, string, CancellationToken, Task> usernameCodeHandler)
        {
            return DisplayUsernameDialog(title, usernameCodeHandler);
        }

        /// <summary>
        /// DeviceService.AuthorizationRequested: a source asks the user to sign in (user name and
        /// password, its own editor, or OAuth) on the main thread; Result tells the source whether
        /// it may connect.
        /// </summary>
        internal void OnAuthorizationRequested(object sender, AuthorizationRequestedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    if (e is UsernameAndPasswordRequestedEventArgs credentials)
                    {
                        e.Result.TrySetResult(await DisplayUsernameDialog(e.Title, credentials.UsernameCodeHandler));
                    }
                    else if (e is EditDeviceRequestedEventArgs edit)
                    {
                        e.Result.TrySetResult(await ShowEditor(edit.Editor, new EditorOptions { IsNameEntryVisible = false }) == EditorResult.Save);
                    }
                    else
                    {
                        // The OAuth dialogs give "-1" when no code was received.
                        string code = e.UseEmbeddedBrowser
                            ? await DisplayOAuthDialog(e.Title, e.OAuthUri, e.RedirectUri, e.DeleteCookies)
                            : await DisplayExternalOAuthDialog(e.Title, e.OAuthUri);
                        bool received = !string.IsNullOrEmpty(code) && code != "-1";
                        if (received)
                            await e.OAuthCodeHandler(code, CancellationToken.None);
                        e.Result.TrySetResult(received);
                    }
                }
                catch (Exception ex)
                {
                    ShowToast(ex.Message);
                    e.Result.TrySetResult(false);
                }
            });
        }

        /// <summary>
        /// DeviceService.DisplayAlert: the alert is shown on the main thread and its answer
        /// completes the request.
        /// </summary>
        internal void OnDialogRequested(object sender, DialogRequestEventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    e.CompletionSource.TrySetResult(await DisplayAlert(e.Title, e.Message, e.AcceptText, e.CancelText));
                }
                catch (Exception ex)
                {
                    e.CompletionSource.TrySetException(ex);
                }
            });
        }

        /// <summary>
        /// DeviceService.OnDeviceSettingsChanged: a source changed its own settings (an address, a
        /// key it was given), so Devices.xml is saved on the main thread for the next start.
        /// </summary>
        internal void OnDeviceSettingsChanged(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(SaveDevicesFileForNormal);
        }

        /// <summary>
        /// Asks for the settings password when the project sets one.
        /// </summary>
        public async Task<bool> AuthorizeSettingsAccess()
        {
            if (string.IsNullOrEmpty(SettingsPassword))
                return true;

            var page = new SettingsPasswordPage();
            await page.ShowDialog(true);
            return page.Authorized;
        }

        public void OnUserInteraction()
        {
            App.Current?.IdleTimerChange();
        }

        #endregion

        #region UI state

        public void UpdateBackgroundAndBars()
        {
            UpdateBackgroundImage();
            UpdateAppBarVisibility();
            UpdateSafeAreaEnabled();
            UpdateStatusBarVisibility();
            UpdateNavigationBarVisibility();
        }

        private Page GetCurrentPage()
        {
            Page page = App.Current?.DetailPage?.CurrentPage;

            // A tabbed page's settings come from the selected tab.
            if (page is TabbedPage tabbedPage && tabbedPage.CurrentPage != null)
                page = tabbedPage.CurrentPage;

            return page;
        }

        public void UpdateBackgroundImage()
        {
            Page page = GetCurrentPage();
            string image = PageAttachedProperties.GetActualBackgroundImage(page) ?? CurrentBackgroundImage;
            UpdateBackgroundImage(string.IsNullOrEmpty(image) ? null : ImageSourceCreator.CreateProjectImage(image));
        }

        public void UpdateAppBarVisibility()
        {
            Page page = GetCurrentPage();
            if (page != null)
                MainDetailPage.UpdateFormsProperties(page);
        }

        public void UpdateSafeAreaEnabled()
        {
            Page page = GetCurrentPage();
            if (page != null)
                MainDetailPage.UpdateFormsProperties(page);
        }

        public void UpdateStatusBarVisibility()
        {
            UpdateStatusBarVisibility(PageAttachedProperties.GetActualIsStatusBarVisible(GetCurrentPage()));
        }

        public void UpdateNavigationBarVisibility()
        {
            UpdateNavigationBarVisibility(PageAttachedProperties.GetActualIsNavigationBarVisible(GetCurrentPage()));
        }

        public async void UpdateAppOrientation(string orientation)
        {
            if (_displayOrientation == orientation)
                return;

            _displayOrientation = orientation;

            try
            {
                if (App.CommService != null)
                    await App.CommService.SetVariableValueAsync("App.Orientation", orientation);
            }
            catch
            {
            }
        }

        private void ApplyOrientationLock()
        {
            var settings = DesignerSettings.Current;

            if (settings != null && settings.OrientationLock)
                SetDeviceOrientation(settings.IsLandscape ? MobileDeviceOrientation.Landscape : MobileDeviceOrientation.Portrait);
            else
                SetDeviceOrientation(MobileDeviceOrientation.Sensor);
        }

        /// <summary>
        /// Sets the theme and builds the pages again in its colours.
        /// </summary>
        public async Task ApplyNewTheme()
        {
            SetTheme();
            await App.Current.ResetUI();
            await App.Current.LoadUI();
        }

        public void SetTheme(bool isDarkBackground, string accentColor, string backgroundColor, string foregroundColor)
        {
            Theme.SetTheme(isDarkBackground, accentColor, backgroundColor, foregroundColor);
        }

        #endregion

        #region Project

        public static void ExtractToDirectory(Stream stream, string directory)
        {
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Read))
            {
                archive.ExtractTo(directory);
            }
        }

        /// <summary>
        /// Replaces the project folder with the content of a project archive (.hrp).
        /// </summary>
        public Task ExtractStreamToProjectDirectory(Stream stream)
        {
            string projectPath = GetProjectPath();

            // The archive is read first: a file that is no archive leaves the project as it is.
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Read))
            {
                if (Directory.Exists(projectPath))
                    Directory.Delete(projectPath, true);

                archive.ExtractTo(projectPath);
            }
            return Task.FromResult(0);
        }

        static void LoadFile(string directory, string fileName, Action<Stream> load, Action loadDefault)
        {
            string path = Path.Combine(directory, fileName);

            if (File.Exists(path))
            {
                using (var stream = File.OpenRead(path))
                {
                    load(stream);
                }
            }
            else
            {
                loadDefault();
            }
        }

        /// <summary>
        /// Reads the project files into the data model; a missing file gives its default.
        /// </summary>
        public void LoadData()
        {
            string projectPath = GetProjectPath();

            LoadFile(projectPath, Project.FileName, Project.Load, () => { });
            LoadFile(projectPath, DesignerSettings.FileName, DesignerSettings.Load, () => DesignerSettings.LoadDefault(DefaultAccentColor));
            LoadFile(projectPath, Data.AppSettings.FileName, Data.AppSettings.Load, Data.AppSettings.LoadDefault);
            LoadFile(projectPath, Groups.FileName, Groups.Load, Groups.LoadDefault);
            LoadFile(projectPath, Devices.FileName, Devices.Load, Devices.LoadDefault);
            LoadFile(projectPath, Scenes.FileName, Scenes.Load, Scenes.LoadDefault);
            LoadFile(projectPath, Shortcuts.FileName, Shortcuts.Load, Shortcuts.LoadDefault);
            LoadFile(projectPath, Data.ResourceDictionary.FileName, Data.ResourceDictionary.Load, Data.ResourceDictionary.LoadDefault);
            LoadFile(projectPath, VoiceCommands.FileName, stream => VoiceCommands.Load(stream), VoiceCommands.LoadDefault);

            // Groups.xml holds only each group device's name; the device (or scene) of that name is attached here.
            foreach (var groupDevice in Groups.Current.Collections.SelectMany(c => c.Groups ?? Enumerable.Empty<Group>()).SelectMany(g => g.Devices ?? Enumerable.Empty<GroupDevice>()))
                groupDevice.Device = (IDevice)Devices.GetDevice(groupDevice.DeviceName) ?? Scenes.Current.Items?.FirstOrDefault(s => s.Name == groupDevice.DeviceName);

            // A legacy project (page groups in Project.xml, no Pages.xml yet) is upgraded once:
            // the upgrade writes Pages.xml, Groups.xml, Shortcuts.xml and DesignerSettings.xml.
            if (Project.Current?.PageGroups != null && !File.Exists(Path.Combine(projectPath, PageReferences.FileName)))
                LegacyMigration.MigrateAll(projectPath);
        }

        /// <summary>
        /// Reads the page markup listed in Pages.xml (and every page file of the Pages folder) into
        /// the page bag; the pages are parsed on first use.
        /// </summary>
        public void LoadProjectPages()
        {
            string projectPath = GetProjectPath();
            string pagesDirectory = Path.Combine(projectPath, "Pages");
            var bag = new Dictionary<string, object>();

            LoadFile(projectPath, PageReferences.FileName, PageReferences.Load, PageReferences.LoadDefault);

            if (Directory.Exists(pagesDirectory))
            {
                foreach (string file in Directory.EnumerateFiles(pagesDirectory, "*.xaml", SearchOption.AllDirectories))
                {
                    string name = file.Substring(pagesDirectory.Length + 1).Replace('\\', '/');
                    bag[name] = File.ReadAllText(file);
                }
            }

            PageCreator.InitializeCache(bag);
            PagesLoaded = bag.ContainsKey(Data.Constants.StartPage);
        }

        /// <summary>
        /// Creates the runtime sources of the loaded devices file.
        /// </summary>
        public void DesignerLoadSources()
        {
            App.CommService.ResetState();
        }

        public void LoadScenes()
        {
            foreach (var scene in _scenes.Values)
                scene.Dispose();

            _scenes = new Dictionary<string, Interactivity.SceneController>();
            var builder = new ScenesBuilder();

            foreach (var sceneData in Scenes.Current?.Items ?? Enumerable.Empty<Scene>())
            {
                if (sceneData.Name != null && !_scenes.ContainsKey(sceneData.Name))
                    _scenes.Add(sceneData.Name, builder.CreateSceneController(sceneData));
            }

        }

        public bool TryRunScene(string name)
        {
            if (_scenes.TryGetValue(name, out var scene))
            {
                scene.ExecuteActions(App.Current.SleepCancellationToken);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Lets every source that needs a sign-in ask for it before the sources start.
        /// </summary>
        public async Task AuthorizeDevices()
        {
            foreach (var source in App.CommService.GetSources().ToArray())
            {
                if (source.RequiresAuthorization())
                {
                    try
                    {
                        await source.Authorize();
                    }
                    catch (Exception ex)
                    {
                        ShowToast(ex.Message);
                    }
                }
            }
        }

        public Task RestartCommService()
        {
            return App.CommService.RestartAsync();
        }

        /// <summary>
        /// Loads the project in the project folder and shows it.
        /// </summary>
        public async Task LoadCurrentProject()
        {
            SetIsBusy(true);

            try
            {
                // Preferences of an earlier version name the old FTP host.
                FtpService.UpgradeFtpSettings();
                await DownloadProjectIfChanged();
            }
            catch (Exception ex)
            {
                ShowToast(ex.Message);
            }

            try
            {
                await App.CommService.StopDevicesAsync(false);
                App.CommService.Shutdown();

                LoadData();
                LoadProjectPages();

                // A source that cannot be created is reported; the pages and scenes still load.
                try
                {
                    DesignerLoadSources();
                }
                catch (Exception ex)
                {
                    ShowToast(ex.Message);
                }

                try
                {
                    LoadScenes();
                }
                catch (Exception ex)
                {
                    ShowToast(ex.Message);
                }

                ApplyOrientationLock();
                SetTheme();

                await App.Current.ResetUI();
                await App.Current.LoadUI();
            }
            finally
            {
                SetIsBusy(false);
            }

            await AuthorizeDevices();
            await RestartCommService();
        }

        /// <summary>
        /// Opens a project archive: it replaces the project folder, then the project is loaded.
        /// </summary>
        public async Task LoadProject(Func<Task<Stream>> getStream, bool resetUser)
        {
            try
            {
                using (Stream stream = await getStream())
                {
                    await ExtractStreamToProjectDirectory(stream);
                }

                // A project opened from a file replaces the one downloaded for the user.
                if (resetUser)
                    await ResetUser();
            }
            catch (Exception ex)
            {
                await DisplayAlert(null, ex.Message, null, "OK");
            }

            await LoadCurrentProject();
        }

        public async Task ReloadCurrentProject(bool deleteProject)
        {
            if (deleteProject)
            {
                string projectPath = GetProjectPath();
                if (Directory.Exists(projectPath))
                    Directory.Delete(projectPath, true);
            }

            await LoadCurrentProject();
        }

        /// <summary>
        /// The shell's first Appearing: the project folder is loaded.
        /// </summary>
        public async void HandleOpenProject()
        {
            if (Loaded)
                return;

            Loaded = true;

            try
            {
                await LoadCurrentProject();
            }
            catch (Exception ex)
            {
                ShowToast(ex.Message);
            }
        }

        /// <summary>
        /// "alvemex://pages/Home.xaml" shows that page, "alvemex://groups/&lt;collection&gt;/&lt;group&gt;"
        /// a group page.
        /// </summary>
        public async Task HandleUriActivatedEvent(Uri uri)
        {
            if (!Loaded)
            {
                Loaded = true;
                await LoadCurrentProject();
            }

            string path = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/');
            string page = uri.Host == "groups" ? "Groups/" + path : path;

            try
            {
                await App.Current.ReplaceRoot(page);
            }
            catch (Exception ex)
            {
                ShowToast(ex.Message);
            }
        }

        public Task ResetUser()
        {
            AppPreferences.FtpUrl = null;
            AppPreferences.FtpUsername = null;
            AppPreferences.FtpPassword = null;
            AppPreferences.FtpFileTimeUtc = -1;
            AppPreferences.BusinessEdition = false;
            return Task.FromResult(0);
        }

        private async Task DownloadProjectIfChanged()
        {
            string url = AppPreferences.FtpUrl;

            if (string.IsNullOrEmpty(url))
                return;

            long remoteTimeUtc = await FtpService.GetFileTimeUtc(url, AppPreferences.FtpTls, AppPreferences.FtpUsername, AppPreferences.FtpPassword);

            if (remoteTimeUtc != AppPreferences.FtpFileTimeUtc)
            {
                AppPreferences.FtpFileTimeUtc = await FtpService.DownloadAndExtractAsync(url, AppPreferences.FtpTls, AppPreferences.FtpUsername, AppPreferences.FtpPassword);
            }
        }

        /// <summary>
        /// Called by the comm service when it starts: a newer project on the FTP server is loaded.
        /// </summary>
        public async void CheckFtp(CancellationToken cancellationToken)
        {
            string url = AppPreferences.FtpUrl;

            if (string.IsNullOrEmpty(url))
                return;

            try
            {
                long remoteTimeUtc = await FtpService.GetFileTimeUtc(url, AppPreferences.FtpTls, AppPreferences.FtpUsername, AppPreferences.FtpPassword);

                if (remoteTimeUtc != -1 && remoteTimeUtc != AppPreferences.FtpFileTimeUtc && !cancellationToken.IsCancellationRequested)
                {
                    Device.BeginInvokeOnMainThread(async () => await ReloadCurrentProject(false));
                }
            }
            catch
            {
            }
        }

        static void SaveFile<T>(string directory, string fileName, T value)
        {
            if (value == null)
                return;

            Directory.CreateDirectory(directory);
            var serializer = new XmlSerializer(typeof(T));

            using (var stream = File.Create(Path.Combine(directory, fileName)))
            {
                serializer.Serialize(stream, value);
            }
        }

        public void SaveRoomsFileForNormal()
        {
            SaveFile(GetProjectPath(), Groups.FileName, Groups.Current);
        }

        public void SaveDevicesFileForNormal()
        {
            SaveFile(GetProjectPath(), Devices.FileName, Devices.Current);
        }

        public void SaveAppSettingsFile()
        {
            SaveFile(GetProjectPath(), Data.AppSettings.FileName, Data.AppSettings.Current);
        }

        public void SavePagesFile(string directory)
        {
            SaveFile(directory, PageReferences.FileName, PageReferences.Current);
        }

        public void SaveShortcutsFile(string directory)
        {
            SaveFile(directory, Shortcuts.FileName, Shortcuts.Current);
        }

        public void SaveDesignerSettingsFile(string directory)
        {
            SaveFile(directory, DesignerSettings.FileName, DesignerSettings.Current);
        }

        #endregion

        public Task<IEnumerable<IPAddress>> GetLocalIPAddressesAsync()
        {
            IEnumerable<IPAddress> addresses = NetworkInterface.GetAllNetworkInterfaces()
                .Where(x => x.OperationalStatus == OperationalStatus.Up)
                .SelectMany(x => x.GetIPProperties().UnicastAddresses)
                .Select(x => x.Address)
                .Where(x => !IPAddress.IsLoopback(x))
                .ToArray();

            return Task.FromResult(addresses);
        }
    }
}
