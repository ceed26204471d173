/*
 * Supplies Windows platform services for an app hosted in a designer device preview: dialogs,
 * logging, toasts, HTTP handlers, speech and audio, and the device frame's look. Call order
 * matters. The constructor sets process-wide networking options, Init attaches the device control,
 * app and edit service, and LoadApp2 then loads the app, authorizes devices, loads scenes and
 * restarts the communication service. The flags _initialized, readyToLoad and _loaded are shared
 * by LoadApp, Unload and the navigation handler. They decide whether the UI is rebuilt and whether
 * a selection change triggers navigation.
 */
using AlveMex.App;
using AlveMex.Data;
using AlveMex.Forms.Platform.WPF;
using System;
using System.Collections;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.WPF;
using System.Windows;
using WinGlyph = AlveMex.Forms.Platform.WPF.WinGlyph;
using MediaColor = System.Windows.Media.Color;
using WindowsPage = Xamarin.Forms.Platform.WPF.WindowsPage;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Controls;
using System.Globalization;
using System.IO;
using AlveMex.Controls;

namespace AlveMex.Forms.Platform.Windows
{
	internal class Helpers : AppManagerBase
	{
		/// <summary>
		/// One converter, shared by every instance, turns a Forms element into WPF dialog content.
		/// </summary>
		private static readonly ViewToRendererConverter _viewConverter = new ViewToRendererConverter();
		private Xamarin.Forms.Application app;
		private MobileDeviceControl owner;
		private string projectPath;

		/// <summary>
		/// When false, LoadApp only attaches the application and sends start, without rebuilding
		/// the UI or navigating.
		/// </summary>
		internal bool readyToLoad;
		/// <summary>
		/// Set once the UI is loaded. It gates navigation on selection changes and the UI reset in
		/// Unload.
		/// </summary>
		internal bool _loaded;
		private IObjectEditService _objectEditService;
		/// <summary>
		/// Ensures LoadApplication and the selection handler subscription happen only once, even
		/// when LoadApp runs again.
		/// </summary>
		private bool _initialized;

		public override X509Certificate2 CreateCertificateWithPrivateKey(X509Certificate2 certificate, RSA privateKey)
		{
			using (var temp = certificate.CopyWithPrivateKey(privateKey))
			{
				// The combined certificate is round-tripped through PFX bytes into a new instance,
				// so the temporary one can be disposed here.
				return new X509Certificate2(temp.Export(X509ContentType.Pfx));
			}
		}

		public override void DisposeRenderer(Xamarin.Forms.VisualElement element)
		{
			element.DisposeRenderer();
		}

		public override Task<bool> DisplayFormsAlert(string title, string accept, string cancel,
			Xamarin.Forms.VisualElement formsElement)
		{
			var content = _viewConverter.Convert(formsElement, null, null, null);
			var dialog = new Dialogs.ContentDialog()
			{
				Owner = System.Windows.Application.Current.MainWindow,
				Content = content,
				Title = title,
				IsSecondaryButtonEnabled = true,
				PrimaryButtonText = accept,
				SecondaryButtonText = cancel,
			};

			// ShowDialog blocks until the modal dialog closes. Only an explicit true counts as
			// accepted, so false and null both give false.
			bool? accepted = dialog.ShowDialog();
			if (accepted == true)
			{
				return Task.FromResult(true);
			}
			else
			{
				return Task.FromResult(false);
			}
		}

		public override Task<string> DisplayInputAlert(string title, string placeHolder, string accept,
			string cancel)
		{
			// The input dialog is modal and synchronous, so the returned task is already complete.
			return Task.FromResult(Dialogs.InputDialog.ShowDialog(title, placeHolder, accept, cancel));
		}

		public override IImageManager CreateImageManager()
		{
			return new BitmapImageManager();
		}

		public override string PackageName => "com.thealvemex.alvemex";

		public override Task SendFtpRequestAsync(string method, string url, bool enableSsl, NetworkCredential credentials,
			Func<object, Task> responseHandler, int timeout = -1)
		{
			throw new NotSupportedException();
		}

		public NavigationPage StartPage { get; set; }
		public object SelectedNavigationItem { get; set; }
		public string FallbackPage { get; set; }
		public bool IsNavigationPaneOpen { get; set; }
		public bool IsSettingsVisible { get; set; }

		public System.Windows.Controls.TextBox LogTextBox { get; set; }

		public override string DisplayOrientation
		{
			get {
				return DesignerSettings.Current.IsLandscape ? "Landscape" : "Portrait";
			}
		}

		public override void LogMessage(string message)
		{
			base.LogMessage(message);
			// Appending is marshalled to the main thread because messages may come from background
			// work. Nothing is written until a text box is attached.
			if (LogTextBox != null)
			{
				Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
				{
					LogTextBox.AppendText(message + Environment.NewLine);
				});
			}
		}

		public void ClearLog()
		{
			if (LogTextBox != null)
			{
				Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
				{
					LogTextBox.Text = "";
				});
			}
		}

		public override Task DeleteCookies(string uri)
		{
			return Task.FromResult(0);
		}

		public override async Task<EditorResult> ShowEditor(IEditor editor, EditorOptions options)
		{
			// Needs Init to have supplied the edit service. A true result from the editor maps to
			// Save and anything else to None.
			return await _objectEditService.EditDevice(editor, options) ? EditorResult.Save : EditorResult.None;
		}

		protected override CultureInfo GetRegionalFormatCulture()
		{
			return CultureInfo.CurrentUICulture;
		}

		public override bool SupportsAlexaVoiceService => false;

		protected override string GetProjectPath()
		{
			return ProjectPath;
		}

		public override bool SaveDeviceSettingsForPastProjects()
		{
			return true;
		}

		public Helpers()
		{
			// ServicePointManager settings apply to the whole process. Request bodies are sent
			// without waiting for a 100-Continue reply, and up to 1000 connections per endpoint
			// are allowed.
			System.Net.ServicePointManager.Expect100Continue = false;
			System.Net.ServicePointManager.DefaultConnectionLimit = 1000;

			Loaded = true;
		}

		internal void SetProjectPath(string path)
        {
			projectPath = path;
        }

		public string ProjectPath => projectPath;

		public void Init(MobileDeviceControl deviceControl, Xamarin.Forms.Application application,
			IObjectEditService objectEditService)
		{
			// Init must run before SetAppTheme, LoadApp2, GetPage and the update methods, because
			// they all use owner.
			this.app = application;
			owner = deviceControl;
			_objectEditService = objectEditService;
			deviceControl.RootPage.Loaded += WindowsPage_Loaded;
			// A tunnelling preview event, so any mouse press inside the root page counts as user
			// interaction before child controls handle it.
			deviceControl.RootPage.PreviewMouseDown += RootPage_PreviewMouseDown;
			deviceControl.NavigationBarBackButtonClicked += _navigationBarBackButton_Click;
		}

		private void _navigationBarBackButton_Click(object sender, EventArgs e)
		{
			global::AlveMex.App.DesignerExtensions.SendBackButtonPressed();
		}

		private void RootPage_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			OnUserInteraction();
		}

		protected override void SetTheme()
		{
		}

		public void SetAppTheme(DisplayProfile profile, bool isLandscape, string accentColorHex)
		{
			// The device frame is marked not ready while orientation, width and height change, and
			// ready again only after all three are set.
			owner.IsReady = false;
			owner.IsLandscape = isLandscape;
			owner.ScreenWidth = profile.Width;
			owner.ScreenHeight = profile.Height;
			owner.IsReady = true;

			// An accent string that ColorConverter cannot parse throws here, after the screen size
			// has already been applied.
			owner.AccentColor = (MediaColor)System.Windows.Media.ColorConverter.ConvertFromString(accentColorHex);

			Xamarin.Forms.Extended.Theme.SetTheme(owner.IsDarkBackground, accentColorHex,
				owner.BackgroundColor.ToString(), owner.ForegroundColor.ToString());
		}

		/// <summary>
		/// Because this is async void, callers cannot await it or observe its errors. Steps run in
		/// order: load, authorize, scenes, then comm restart. A failed load is logged, and the
		/// sequence still goes on.
		/// </summary>
		public async void LoadApp2()
		{
			try
			{
				await LoadApp();
			}
			catch (Exception ex)
			{
				LogMessage(ex.ToString());
			}
			try
            {
				await AuthorizeDevices();
			}
			catch
            {
			}
			LoadScenes();

			try
			{
				// The comm service restart is moved to the thread pool, so it does not run on the
				// UI thread.
				await Task.Run(async () =>
				{
					await RestartCommService();
				});
			}
			catch
			{
			}
		}

		private async Task LoadApp()
		{
			var page = GetPage();
			// The pane starts closed and is reopened only when a start page and group collections
			// exist.
			page.IsNavigationPaneOpen = false;

			object menuItem = null;
			if (StartPage != null)
			{
				if (Groups.Current?.Collections != null)
				{
					object[] menuItems;
					// With groups visible, groups come first and then the menu items. For example,
					// 2 groups and 3 items make 5 entries, and the first group becomes the
					// fallback item.
					if (StartPage?.IsGroupsVisible == BooleanEnum.True)
						menuItems = Groups.Current.Collections.Cast<object>().Concat(StartPage.MenuItems).ToArray();
					else
						menuItems = StartPage.MenuItems.Cast<object>().ToArray();

					page.NavigationItems = menuItems;
					page.SelectedNavigationItem = SelectedNavigationItem;

					page.IsNavigationPaneOpen = IsNavigationPaneOpen;
					page.IsSettingsVisible = IsSettingsVisible;

					menuItem = menuItems.FirstOrDefault();
				}
			}

			if (!_initialized)
            {
                page.LoadApplication(app);
				page.NavigationViewSelectionChanged += WindowsPage_NavigationViewSelectionChanged;
				_initialized = true;
            }

			if (readyToLoad)
            {
				var wapp = Xamarin.Forms.Application.Current as global::AlveMex.App.App;
				await wapp.ResetUI();
				await wapp.LoadUI();
				
				// Navigation takes the first of these that is set: the selected item, then
				// FallbackPage, then the first menu entry.
				if (page.SelectedNavigationItem != null)
                {
					NavigateToSelectedNavigationItem(page.SelectedNavigationItem);
				}
				else if (FallbackPage != null)
				{
					try
					{
						await global::AlveMex.App.App.Current.ReplaceRoot(FallbackPage);
					}
					catch
					{
					}
				}
				else if(menuItem != null)
				{
					NavigateToSelectedNavigationItem(menuItem);
				}
				_loaded = true;
			}

			// Start is sent whether or not the UI was rebuilt.
			Xamarin.Forms.Application.Current.SendStart();
		}

		private async void NavigateToSelectedNavigationItem(object selectedItem)
        {
			string page = null;
			// A navigation item goes to its page and a group collection goes to "Groups/" plus its
			// name, so a group named Kitchen gives "Groups/Kitchen". Any other type does not
			// navigate.
			if (selectedItem is NavigationItem item)
				page = item.Page;
			else if (selectedItem is GroupCollection groups)
				page = "Groups/" + groups.Name;

			try
			{
				if (page != null)
					await global::AlveMex.App.App.Current.ReplaceRoot(page);
			}
			catch
			{
			}
		}

        public async Task Unload()
        {
            try
            {
				try
				{
					// Sleep is sent first. If it fails, the UI reset still runs.
					await Xamarin.Forms.Application.Current.SendSleepAsync();
				}
				catch
                {
                }
				if (_loaded)
					await (Xamarin.Forms.Application.Current as global::AlveMex.App.App).ResetUI();
            }
			catch
            {
			}
			// Cleared even if the reset throws, so selection changes are ignored until LoadApp
			// finishes again.
			_loaded = false;
        }

		private void WindowsPage_NavigationViewSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// Skips selection changes raised while the navigation items are filled in before
			// loading completes.
			if (!_loaded)
				return;
			
			var control = e.Source as System.Windows.Controls.Primitives.Selector;
			NavigateToSelectedNavigationItem(control.SelectedItem);
		}

		private void WindowsPage_Loaded(object sender, RoutedEventArgs e)
		{
		}

		protected override void SetDeviceOrientation(MobileDeviceOrientation orientation)
		{
		}

		public override bool IsDarkTheme()
		{
			return DesignerSettings.Current.IsDarkBackground;
		}

		public WindowsPage GetPage()
        {
			// Returns null when the root page is not a WindowsPage.
			return owner.RootPage as WindowsPage;
        }

		public override Task<string> DisplayExternalOAuthDialog(string title, string url)
		{
			var oauth = new Dialogs.ExternalOAuthDialog()
			{
				Title = title,
			};

			oauth.ShowDialog(url);

			// The code is read after the modal dialog closes.
			return Task.FromResult(oauth.Code);
		}

		public override Task<string> DisplayOAuthDialog(string title, string url, string redirectUrl, bool deleteCookies)
		{
			var oauth = new Dialogs.OAuthDialog()
			{
				Title = title,
			};

			oauth.ShowDialog(url, redirectUrl, deleteCookies);

			return Task.FromResult(oauth.Code);
		}

		public override void DisplayToast(string text)
		{
			// Marshalled to the main thread. The toast is shown only when both the page and its
			// toast control exist.
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				InternalDisplayToast(text);
			});
		}
		private void InternalDisplayToast(string text)
		{
			var page = GetPage();
			if (page != null && page.ToastControl != null)
			{
				page.ToastControl.Show(text);
			}
		}

		protected override Task<bool> DisplayUsernameDialog(string title,
			Func<string, string, CancellationToken, Task> usernameCodeHandler)
		{
			var dialog = new Dialogs.UserCredentialsDialog(usernameCodeHandler);
			dialog.Owner = System.Windows.Application.Current.MainWindow;
			dialog.Title = title;

			var result = dialog.ShowDialog();
			return Task.FromResult(result.Value);
		}

		public override Task<bool?> DisplayAlert(string title, string message, string accept, string cancel)
		{
			if (title == null)
			{
				title = "AlveMex";
			}

			bool? result = false;

			// The accept text picks the buttons. Null shows OK only and the result stays false.
			// "OK" shows OK and Cancel. Anything else shows Yes and No.
			if (accept == null)
			{
				MessageBox.Show(message, title,
				MessageBoxButton.OK);
			}
			else if(accept == "OK")
			{
				var dialogResult = MessageBox.Show(message, title,
					MessageBoxButton.OKCancel);
				result = dialogResult == MessageBoxResult.OK;
			}
			else
			{
				var dialogResult = MessageBox.Show(message, title,
					MessageBoxButton.YesNo);
				result = dialogResult == MessageBoxResult.Yes;
			}

			return Task.FromResult(result);
		}

		public override double GetDpiX()
        {
			return GetDpi();
        }

		public override double GetDpiY()
        {
			return GetDpi();
		}

        public double GetDpi()
        {
            // Both axes report a fixed 96 DPI.
            return 96.0;
        }

        public override Task<bool> UnpinShortcut(string name, string url)
		{
			throw new NotSupportedException();
		}

		public override Task<bool> PinShortcut(string title,
			Xamarin.Forms.Extended.ExtendedFileImageSource icon, string url)
		{
			throw new NotSupportedException();
		}

		public override Task<System.Collections.Generic.IEnumerable<string>> GetPinnedShortcutUrls()
		{
			// Returns an empty, already completed sequence.
			return Task.FromResult(new string[] { }.AsEnumerable());
		}

		public override HttpMessageHandler CreateNativeHttpClientHandler(NetworkCredential credentials,
			bool useCookies, bool allowAutoRedirect, bool ignoreCertificateErrors, TimeSpan timeout)
		{
			// Every request through this handler is sent as HTTP/2.
			Http2Handler httpClientHandler = new Http2Handler();
			httpClientHandler.Credentials = credentials;
			httpClientHandler.UseCookies = useCookies;
			httpClientHandler.AllowAutoRedirect = allowAutoRedirect;
			httpClientHandler.MaxConnectionsPerServer = 100;

			if (ignoreCertificateErrors)
			{
				httpClientHandler.ServerCertificateCustomValidationCallback = (message, cert, chain, errors) =>
				{
					return true;
				};
			}

			return httpClientHandler;
		}

		public override void UpdateBackgroundImage(ExtendedFileImageSource image)
        {
			// A null image clears the background.
			owner.BackgroundImage = image?.FileName;
		}

		public override void UpdateStatusBarVisibility(bool isVisible)
		{
			owner.IsStatusBarVisible = isVisible;
		}

		public override void UpdateNavigationBarVisibility(bool isVisible)
		{
			owner.IsNavigationBarVisible = isVisible;
		}

		public override Task ConvertTextToAudio(string text, string filePath, CancellationToken cancellationToken)
		{
			return TextToSpeach.ConvertTextToAudio(text, filePath, cancellationToken);
		}

		public override Task PlayAudio(Stream stream, CancellationToken cancellationToken)
		{
			return AudioPlayer.PlayAudio(stream, cancellationToken);
		}

		public override Task<bool> PurchaseLicense(string productId)
		{
			return Task.FromResult(true);
		}
	}
}
