/*
 * Implements the Android side of the app manager. The constructor sets process-wide networking
 * defaults and reads display density; the members then supply the platform services that
 * AppManagerBase calls: HTTP and FTP transport, native dialogs, toasts, intents, theme and
 * system-bar flags, screen settings and audio. Most members reach Android through Context (the
 * current Forms context) and MainActivity (that context cast to MainActivity), so they need a live
 * activity; several check for null or catch and ignore exceptions instead. Navigation-bar
 * visibility is kept in a field so it can be reapplied on resume. AudioPlayer plays a stream by
 * writing it to a temp file, then waits for MediaPlayer to complete, fail or be cancelled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.WebSockets;
using Xamarin.Forms;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using AlveMex.Droid;
using AlveMex.Forms.Platform.Android;
using Android.Content.PM;
using Android.OS;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.Android;
using Xamarin.Android.Net;
using System.Runtime.Versioning;
using System.Net.WebSockets.Managed;

namespace AlveMex.App
{
    /// <summary>
    /// Android implementation of AppManagerBase; every instance shares the static SDK cache and the
    /// process-wide ServicePointManager settings made in the constructor.
    /// </summary>
    public class AndroidAppManager : AppManagerBase
    {
        public const int RequestLocationId = 0;

        readonly string ProjectPath;
        /// <summary>
        /// Holds the OS API level after the first read of SdkInt; null until then.
        /// </summary>
        static BuildVersionCodes? s_sdkInt;

        public AndroidAppManager()
        {
            // These ServicePointManager settings are global, so they apply to every WebRequest in
            // the process, not only to those made here.
            System.Net.ServicePointManager.DefaultConnectionLimit = 1000;
            System.Net.ServicePointManager.Expect100Continue = false;
            // Accepts a server certificate only when TLS validation reported no policy errors at
            // all.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicy) =>
            {
                return sslPolicy == SslPolicyErrors.None;
            };

            ShortcutHelper = new ShortcutHelper();

            // Project files live in a "Project" folder under the app's Personal folder.
            ProjectPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "Project");

            // MainActivity must already exist here; if Forms.Context is not a MainActivity,
            // reading Resources throws and construction fails.
            var mainActivity = MainActivity;
            var metrics = mainActivity.Resources.DisplayMetrics;
            // Converts raw dpi into density-independent units, e.g. Xdpi 480 with Density 3.0
            // gives XDpi 160.
            XDpi = metrics.Xdpi / metrics.Density;
            YDpi = metrics.Ydpi / metrics.Density;
        }

        /// <summary>
        /// Last visibility passed to UpdateNavigationBarVisibility, so
        /// UpdateNavigationBarVisibilityOnResume can hide the bar again.
        /// </summary>
        bool _navigationVisible = true;

        public override Type GetWebSocketType()
        {
            // Points callers to the managed ClientWebSocket implementation rather than the
            // platform one.
            return typeof(System.Net.WebSockets.Managed.ClientWebSocket);
        }

        public override string PackageName => Context.PackageName;

        public override string Manufacturer => Build.Manufacturer;

        internal static BuildVersionCodes SdkInt
        {
            get
            {
                // Reads Build.VERSION once and reuses the cached value on every later access from
                // any instance.
                if (!s_sdkInt.HasValue)
                {
                    s_sdkInt = Build.VERSION.SdkInt;
                }
                return s_sdkInt.Value;
            }
        }

        public override X509Certificate2 CreateCertificateWithPrivateKey(X509Certificate2 certificate, RSA privateKey)
        {
            return certificate.CopyWithPrivateKey(privateKey);
        }

        public override IImageManager CreateImageManager()
        {
            return new Xamarin.Forms.ImageService();
        }

        /// <summary>
        /// A timeout of -1 means no limit. Any other value in milliseconds sets both request
        /// timeouts and also a token that fires after that time, e.g. 5000 gives Timeout =
        /// ReadWriteTimeout = 5000 and cancels after 5 s. The handler gets a DateTime for MDTM and
        /// the response stream otherwise.
        /// </summary>
        public override async Task SendFtpRequestAsync(string method, string url, bool enableSsl, NetworkCredential credentials, Func<object, Task> responseHandler, int timeout = -1)
        {
            var request = (FtpWebRequest)WebRequest.Create(url);
            request.EnableSsl = enableSsl;
            request.Method = method;
            request.Credentials = credentials;
            if (timeout != -1)
            {
                request.Timeout = timeout;
                request.ReadWriteTimeout = timeout;
            }

            CancellationTokenSource cts = null;
            CancellationToken cancellationToken;
            if (timeout != -1)
            {
                cts = new CancellationTokenSource(timeout);
                cancellationToken = cts.Token;
            }
            else
            {
                cancellationToken = CancellationToken.None;
            }

            try
            {
                // The response task is combined with the token, so a fired timeout ends the wait
                // even if GetResponseAsync is still pending.
                var webResponse = await TaskExtensions2.WithCancellation(request.GetResponseAsync(), cancellationToken);
                using (var response = webResponse as FtpWebResponse)
                {
                    // For MDTM the handler receives response.LastModified boxed as object instead
                    // of a stream, and the response body is never opened.
                    if (method == "MDTM")
                    {
                        await responseHandler(response.LastModified);
                        return;
                    }

                    // The stream is disposed as soon as the handler's task finishes, so the
                    // handler must finish reading before it returns.
                    using (var responseStream = response.GetResponseStream())
                    {
                        await responseHandler(responseStream);
                    }
                }
            }
            catch
            {
                // The request is aborted only when the failure came with the timeout token fired.
                // Any other error leaves the request as it is. In both cases the original
                // exception is rethrown.
                if (cancellationToken.IsCancellationRequested)
                {
                    request.Abort();
                }
                throw;
            }
            finally
            {
                // Disposes the timer-backed token source on every exit path; cts stays null when
                // no timeout was given.
                cts?.Dispose();
            }
        }

        public override async Task DeleteCookies(string uri)
        {
            // Clears every WebView cookie; the uri argument is not used. The fixed one-second
            // delay runs before the task completes.
            Android.Webkit.CookieManager.Instance.RemoveAllCookies(null);
            await Task.Delay(1000);
        }

        public override HttpMessageHandler CreateNativeHttpClientHandler(NetworkCredential credentials, bool useCookies, bool allowAutoRedirect, bool ignoreCertificateErrors, TimeSpan timeout)
        {
            // API 21 and higher get the OkHttp-based handler, with all options passed through;
            // older devices fall back to AndroidClientHandler.
            if ((int)SdkInt >= 21)
            {
                return new ModernHttpClient.OkHttpClientHandler(credentials, useCookies, allowAutoRedirect, ignoreCertificateErrors, timeout);
            }

            // The single timeout value is used as both the connect timeout and the read timeout.
            var handler = new AndroidClientHandler
            {
                Credentials = credentials,
                UseCookies = useCookies,
                AllowAutoRedirect = allowAutoRedirect,
                ConnectTimeout = timeout,
                ReadTimeout = timeout
            };

            // The callback is installed only when the caller asks for it. If setting it throws,
            // the exception is discarded and the handler is returned without it.
            if (ignoreCertificateErrors)
            {
                try
                {
                    handler.ServerCertificateCustomValidationCallback = (httpRequestMessage, cert, certChain, policyErrors) =>
                    {
                        return true;
                    };
                }
                catch
                {
                }
            }

            return handler;
        }

        protected override string GetProjectPath()
        {
            return ProjectPath;
        }

        /// <summary>
        /// Shows a Forms element inside a native dialog. It converts the element to an Android
        /// view, sizes it from a Forms measure, and resolves true on accept and false on cancel or
        /// dismissal. The renderer view is recycled in finally, which runs only after the user has
        /// answered.
        /// </summary>
        public override async Task<bool> DisplayFormsAlert(string title, string accept, string cancel, VisualElement formsElement)
        {
            var context = Context;
            var view = ElementToRendererConverter.Convert(formsElement, context);

            try
            {
                // Measures against the scaled screen height minus 200 units, e.g. a screen height
                // of 800 leaves 600 for the content. The result is converted to pixels for the
                // layout height.
                double height = Xamarin.Forms.Device.Info.ScaledScreenSize.Height - 200;
                var measure = formsElement.Measure(double.PositiveInfinity, height);
                var layoutParams = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, (int)context.ToPixels(measure.Request.Height));
                // Only Forms Views have a Margin; other VisualElements keep zero margins.
                if (formsElement is Xamarin.Forms.View v)
                {
                    layoutParams.LeftMargin = (int)context.ToPixels(v.Margin.Left);
                    layoutParams.RightMargin = (int)context.ToPixels(v.Margin.Right);
                    layoutParams.TopMargin = (int)context.ToPixels(v.Margin.Top);
                    layoutParams.BottomMargin = (int)context.ToPixels(v.Margin.Bottom);
                }

                view.LayoutParameters = layoutParams;

                var frame = new FrameLayout(context);
                frame.AddView(view);

                var tcs = new TaskCompletionSource<bool>();

                AndroidX.AppCompat.App.AlertDialog alert = new AndroidX.AppCompat.App.AlertDialog.Builder(context).Create();

                alert.SetView(frame);
                alert.SetTitle(title);

                // With accept null there is no positive button, so the dialog can only resolve to
                // false.
                if (accept != null)
                {
                    alert.SetButton((int)DialogButtonType.Positive, accept, (o, args) =>
                    {
                        tcs.SetResult(true);
                    });
                }

                alert.SetButton((int)DialogButtonType.Negative, cancel, (o, args) =>
                {
                    tcs.SetResult(false);
                });

                // Back-press or an outside tap raises CancelEvent, which resolves the task to
                // false like the cancel button.
                alert.CancelEvent += (o, args) =>
                {
                    tcs.SetResult(false);
                };

                alert.Show();

                // Called after Show because the dialog's buttons exist only once it is shown;
                // before that GetButton would give null.
                UpdateAlertButtons(alert, accept);

                return await tcs.Task;
            }
            finally
            {
                view.Recycle();
            }
        }

        /// <summary>
        /// Shows a single-line text prompt. Accept returns the typed text, or the placeholder if
        /// the box was left empty (e.g. hint "Name" and no input gives "Name"). Cancel or dismissal
        /// returns null.
        /// </summary>
        public override Task<string> DisplayInputAlert(string title, string placeHolder, string accept, string cancel)
        {
            var tcs = new TaskCompletionSource<string>();

            AndroidX.AppCompat.App.AlertDialog alert = new AndroidX.AppCompat.App.AlertDialog.Builder(Context).Create();

            alert.SetTitle(title);

            // A 20 dp margin, converted to pixels, is applied on every side of the input box.
            var padding = (int)Context.ToPixels(20);
            var input = new AndroidX.AppCompat.Widget.AppCompatEditText(Context);
            input.Hint = placeHolder;
            input.SetSingleLine();
            input.InputType = Android.Text.InputTypes.ClassText;
            // Tints the input's underline with its own text colors so it follows the current
            // theme.
            input.SupportBackgroundTintList = input.TextColors;
            var frame = new FrameLayout(Context);
            var lp = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            lp.SetMargins(padding, padding, padding, padding);
            input.LayoutParameters = lp;
            frame.AddView(input);
            alert.SetView(frame);

            if (accept != null)
            {
                alert.SetButton((int)DialogButtonType.Positive, accept, (o, args) =>
                {
                    tcs.SetResult(!String.IsNullOrEmpty(input.Text) ? input.Text : placeHolder);
                });
            }

            alert.SetButton((int)DialogButtonType.Negative, cancel, (o, args) =>
            {
                tcs.SetResult(null);
            });

            alert.CancelEvent += (o, args) =>
            {
                tcs.SetResult(null);
            };

            alert.Show();

            UpdateAlertButtons(alert, accept);

            return tcs.Task;
        }

        /// <summary>
        /// Colors the dialog buttons with the theme accent. Any exception is ignored, so a styling
        /// failure never stops the dialog from being used.
        /// </summary>
        void UpdateAlertButtons(AndroidX.AppCompat.App.AlertDialog alertDialog, string accept)
        {
            try
            {
                var color = Theme.AccentColor.ToAndroid();
                if (accept != null)
                {
                    // Colors the positive button only when one was added; the null-conditional
                    // also covers a missing button.
                    alertDialog.GetButton((int)DialogButtonType.Positive)?.SetTextColor(color);
                }
                alertDialog.GetButton((int)DialogButtonType.Negative)?.SetTextColor(color);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Delegates to the Forms main page. The bool result is wrapped in bool? and is never null
        /// here.
        /// </summary>
        public override async Task<bool?> DisplayAlert(string title, string message, string accept, string cancel)
        {
            var mainPage = Application.Current.MainPage;
            var result = await mainPage.DisplayAlert(title, message, accept, cancel);
            return result;
        }

        /// <summary>
        /// Posts the toast to the UI thread, so it can be called from any thread. Nothing is shown
        /// when there is no MainActivity.
        /// </summary>
        public override void DisplayToast(string text)
        {
            var activity = MainActivity;
            if (activity != null)
            {
                var action = new Action(() =>
                {
                    Android.Widget.Toast.MakeText(activity, text, Android.Widget.ToastLength.Long).Show();
                });
                activity.RunOnUiThread(action);
            }
        }

        public override string GetDeviceManufacturer()
        {
            // Returns the trimmed manufacturer name, or an empty string when Build.Manufacturer is
            // null.
            return Build.Manufacturer?.Trim() ?? string.Empty;
        }

        double GetDpi()
        {
            return 160;
        }

        public override double GetDpiX()
        {
            return XDpi;
        }

        public override double GetDpiY()
        {
            return YDpi;
        }
        /// <summary>
        /// Opens the intent's data as a file path first. If that throws, it tries the content
        /// resolver, which handles content URIs. It returns null when there is no data or both
        /// attempts fail.
        /// </summary>
        Stream GetIntentDataStream(Intent intent)
        {
            if (intent != null && intent.Data != null)
            {
                try
                {
                    return new System.IO.FileStream(intent.Data.Path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                }
                catch
                {
                    try
                    {
                        return Context.ContentResolver.OpenInputStream(intent.Data);
                    }
                    catch
                    {
                    }
                }
            }
            return null;
        }

        public override Task<IEnumerable<string>> GetPinnedShortcutUrls()
        {
            return ShortcutHelper.GetPinnedShortcutUrls();
        }

        /// <summary>
        /// Intents with the app's custom scheme are parsed as absolute URIs and handed to
        /// HandleUriActivatedEvent; a string that is not a valid URI is ignored. Any other intent,
        /// including a null one, loads a project from its data stream if one opens. Otherwise the
        /// current project is reloaded.
        /// </summary>
        public async Task HandleIntent(Intent intent)
        {
            if (intent != null && intent.Scheme == "alvemex")
            {
                System.Uri uri;
                if (System.Uri.TryCreate(intent.DataString, System.UriKind.Absolute, out uri))
                {
                    await HandleUriActivatedEvent(uri);
                }
            }
            else
            {
                var stream = GetIntentDataStream(intent);
                if (stream != null)
                {
                    // The factory returns the already-opened stream, so it yields the same stream
                    // object each time it is called.
                    await LoadProject(() => Task.FromResult((Stream)stream), true);
                }
                else
                {
                    await LoadCurrentProject();
                }
            }
        }

        public void LaunchAlexaActivity()
        {
            var intent = new Intent(Context, typeof(AlveMex.SpeechUtils.RecordAudioActivity));
            // NewTask is set because the activity is started from the Forms context rather than
            // from inside an activity's own task.
            intent.SetFlags(ActivityFlags.NewTask);
            Context.StartActivity(intent);
        }
        protected override void OpenAlexaVoiceService()
        {
            try
            {
                // On API 23 and higher a missing RecordAudio permission triggers a runtime request
                // with code RequestLocationId, and the activity is not launched by this call. Any
                // exception is shown as a toast.
                if ((int)Build.VERSION.SdkInt >= 23 && Context.CheckSelfPermission(Android.Manifest.Permission.RecordAudio) != Android.Content.PM.Permission.Granted)
                {
                    MainActivity.RequestPermissions(new String[] { Android.Manifest.Permission.RecordAudio }, RequestLocationId);
                }
                else
                {
                    LaunchAlexaActivity();
                }
            }
            catch (Exception exc)
            {
                DisplayToast(exc.Message);
            }
        }

        public override Task<bool> PinShortcut(string title, ExtendedFileImageSource icon, string url)
        {
            return ShortcutHelper.PinShortcut(title, icon, url);
        }

        protected override void SetDeviceOrientation(MobileDeviceOrientation orientation)
        {
            var mainActivity = MainActivity;

            if (mainActivity != null)
            {
                // Sensor lets the system choose, and Landscape and Portrait still follow the
                // sensor within that axis. Any other value leaves the current orientation
                // unchanged.
                switch (orientation)
                {
                    case MobileDeviceOrientation.Sensor:
                        mainActivity.RequestedOrientation = ScreenOrientation.Unspecified;
                    break;
                    case MobileDeviceOrientation.Landscape:
                        mainActivity.RequestedOrientation = ScreenOrientation.SensorLandscape;
                    break;
                    case MobileDeviceOrientation.Portrait:
                        mainActivity.RequestedOrientation = ScreenOrientation.SensorPortrait;
                    break;
                }
            }
        }

        /// <summary>
        /// Below API 21 the status and navigation bars are made translucent instead of colored.
        /// </summary>
        void DoKitKatWindowUpdates()
        {
            var activity = MainActivity;
            if (activity != null && (int)SdkInt < 21)
            {
                var win = activity.Window;

                win.AddFlags(WindowManagerFlags.TranslucentStatus);
                win.AddFlags(WindowManagerFlags.TranslucentNavigation);
            }
        }

        /// <summary>
        /// Chooses tab-bar and toolbar layouts and ARGB background and text colors by theme, and
        /// passes them to the base SetTheme. If an activity exists, it then applies the activity
        /// style, tints the progress spinner, sets the system-bar flags and repaints the
        /// background.
        /// </summary>
        protected override void SetTheme()
        {
            var accentColor = AccentColor;
            var darkTheme = IsDarkTheme();

            string backgroundColor, textColor;
            if (darkTheme)
            {
                FormsAppCompatActivity.TabLayoutResource = AlveMex.Forms.Platform.Android.Resource.Layout.DarkTabbar;
                FormsAppCompatActivity.ToolbarResource = AlveMex.Forms.Platform.Android.Resource.Layout.DarkToolbar;

                backgroundColor = "#FF000000";
                textColor = "#FFFFFFFF";
            }
            else
            {
                FormsAppCompatActivity.TabLayoutResource = AlveMex.Forms.Platform.Android.Resource.Layout.LightTabbar;
                FormsAppCompatActivity.ToolbarResource = AlveMex.Forms.Platform.Android.Resource.Layout.LightToolbar;

                backgroundColor = "#FFFFFFFF";
                textColor = "#FF000000";
            }

            SetTheme(darkTheme, accentColor, backgroundColor, textColor);

            var activity = MainActivity;
            if (activity != null)
            {
                DoKitKatWindowUpdates();

                if (darkTheme)
                {
                    activity.SetTheme(AlveMex.Forms.Platform.Android.Resource.Style.MainThemeDark);
                }
                else
                {
                    activity.SetTheme(AlveMex.Forms.Platform.Android.Resource.Style.MainThemeLight);
                }

                activity.ProgressBar.IndeterminateDrawable.SetColorFilterSrcIn(Theme.AccentColor.ToAndroid());

                // Starts from the current visibility bits so that flags set elsewhere, such as a
                // hidden navigation bar, are kept. Layout-fullscreen and layout-hide-navigation
                // are always added so content draws behind both bars.
                SystemUiFlags flags = (SystemUiFlags)activity.Window.DecorView.SystemUiVisibility;
                flags = flags | SystemUiFlags.LayoutFullscreen | SystemUiFlags.LayoutHideNavigation;
                // Dark status-bar icons exist only from API 23, and dark navigation-bar icons only
                // from API 26. The dark theme clears these flags and the light theme sets them.
                if (((int)Build.VERSION.SdkInt) >= 23) // android 6 and higher
                {
                    if (darkTheme)
                    {
                        flags &= ~(SystemUiFlags.LightStatusBar);
                    }
                    else
                    {
                        // 0x00002000;
                        flags |= SystemUiFlags.LightStatusBar;
                    }

                    if (((int)Build.VERSION.SdkInt) >= 26) // android 8 and higher
                    {
                        if (darkTheme)
                        {
                            flags &= ~(SystemUiFlags.LightNavigationBar);
                        }
                        else
                        {
                            // 0x00000010;
                            flags |= SystemUiFlags.LightNavigationBar;
                        }
                    }
                }
                activity.Window.DecorView.SystemUiVisibility = (StatusBarVisibility)flags;
                // Repaints the flyout detail view with the theme background color; this does
                // nothing when there is no renderer or view.
                UpdateBackgroundColor();
            }
        }

        public override Task<bool> UnpinShortcut(string name, string url)
        {
            return ShortcutHelper.UnpinShortcut(name, url);
        }

        public override void ClearImageCache()
        {
            // Both the font image cache and the general image cache are cleared.
            FontImageManager.ClearCache();
            ImageManager.ClearCache();
        }

        void UpdateBackgroundColor()
        {
            FlyoutPageRenderer.Current?.DetailRootView?.SetBackgroundColor(Theme.BackgroundColor.ToAndroid());
        }

        public override void UpdateBackgroundImage(ExtendedFileImageSource image)
        {
            var drawable = ImageManager.GetDrawable(image);
            // The drawable is built even when no flyout renderer exists, in which case it is not
            // displayed.
            FlyoutPageRenderer.Current?.BackgroundImageView?.SetImageDrawable(drawable);
        }

        /// <summary>
        /// Reapplies only a hidden state; a visible bar needs no action.
        /// </summary>
        public void UpdateNavigationBarVisibilityOnResume()
        {
            if (!_navigationVisible)
            {
                UpdateNavigationBarVisibility(false);
            }
        }

        /// <summary>
        /// Toggles HideNavigation and ImmersiveSticky together, so a hidden bar comes back only
        /// briefly after a swipe. The field is updated only after the flags are written; any
        /// exception, such as no MainActivity, leaves it unchanged.
        /// </summary>
        public override void UpdateNavigationBarVisibility(bool isVisible)
        {
            try
            {
                var activity = MainActivity;

                // Get the Content View so we can apply the FullScreen flags to its system UI visibility
                var mDecorView = activity.Window.DecorView;
                // This will be the new uiOptions to set on the Content View parent.
                var uiOptions = (SystemUiFlags)mDecorView.SystemUiVisibility;

                if (isVisible)
                {
                    // Remove the HideNavigation flag from the uiOptions using a bitmask
                    uiOptions &= ~SystemUiFlags.HideNavigation;
                    uiOptions &= ~SystemUiFlags.ImmersiveSticky;
                }
                else
                {
                    // Add the HideNavigation flag to the uiOptions using a bitmask
                    uiOptions |= SystemUiFlags.HideNavigation;
                    uiOptions |= SystemUiFlags.ImmersiveSticky;
                }

                // Set the modified uiOptions on the Content View parent.
                mDecorView.SystemUiVisibility = (StatusBarVisibility)uiOptions;

                _navigationVisible = isVisible;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each branch clears the opposite flag before adding its own, so Fullscreen and
        /// ForceNotFullscreen are never set at once.
        /// </summary>
        public override void UpdateStatusBarVisibility(bool isVisible)
        {
            try
            {
                var activity = MainActivity;
                var attributes = activity.Window;

                if (isVisible)
                {
                    attributes.ClearFlags(WindowManagerFlags.Fullscreen);
                    attributes.AddFlags(WindowManagerFlags.ForceNotFullscreen);
                }
                else
                {
                    attributes.ClearFlags(WindowManagerFlags.ForceNotFullscreen);
                    attributes.AddFlags(WindowManagerFlags.Fullscreen);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// "intent:" URIs are parsed into a full Intent; anything else becomes a VIEW intent. If no
        /// activity matches and the intent names a package, that package's launch intent is started
        /// instead, e.g. an intent URI with a package but no matching handler opens the app itself.
        /// Otherwise it throws.
        /// </summary>
        protected override Task OpenUriProtected(Uri uri)
        {
            var url = uri.ToString();

            Intent intent;
            if (url.StartsWith("intent:"))
            {
                intent = Intent.ParseUri(url, IntentUriType.Scheme);
            }
            else
            {
                intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            }

            var pm = Context.PackageManager;
            // MatchDefaultOnly limits the match to activities that accept the default category,
            // which is what StartActivity uses.
            var handlers = pm.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);

            bool launched = handlers.Count > 0;
            if (!launched)
            {
                var package = intent.Package;
                if (!string.IsNullOrEmpty(package))
                {
                    intent = pm.GetLaunchIntentForPackage(package);
                    if (intent == null)
                    {
                        throw new Exception($"Package '{package}' is not installed");
                    }
                }
                else
                {
                    throw new Exception($"No activities found to handle '{uri.AbsoluteUri}'");
                }
            }

            Context.StartActivity(intent);
            return Task.CompletedTask;
        }

        public override void SetScreenBrightness(float brightness)
        {
            var activity = MainActivity;
            var attributes = activity.Window.Attributes;
            // Skips the window update when the brightness is already at the requested value.
            if (attributes.ScreenBrightness == brightness)
            {
                return;
            }
            attributes.ScreenBrightness = brightness;
            // The attributes must be assigned back to the window; changing the object alone has no
            // effect on screen.
            activity.Window.Attributes = attributes;
        }

        public override float GetScreenBrightness()
        {
            return -1;
        }

        public override async Task ConvertTextToAudio(string text, string filePath, CancellationToken cancellationToken)
        {
            // Delegates synthesis to TextToSpeech.PlatformWriteAsync, which writes the spoken text
            // to filePath.
            await TextToSpeech.PlatformWriteAsync(text, filePath, cancellationToken);
        }

        public override Task PlayAudio(Stream stream, CancellationToken cancellationToken)
        {
            return AudioPlayer.PlayAudio(stream, cancellationToken);
        }

        /// <summary>
        /// Null whenever the current Forms context is not a MainActivity; members that read it
        /// without a check then throw.
        /// </summary>
        public MainActivity MainActivity => Context as MainActivity;
        public Context Context => Xamarin.Forms.Forms.Context;
        public ShortcutHelper ShortcutHelper { get; }
        public double XDpi { get; }
        public double YDpi { get; }

        /// <summary>
        /// Setting IsBusy also shows or hides the activity's progress bar when a MainActivity
        /// exists.
        /// </summary>
        public override bool IsBusy
        {
            get => base.IsBusy;
            set
            {
                base.IsBusy = value;

                MainActivity?.UpdateProgressBarVisibility(value);
            }
        }

        public override async Task<bool> PurchaseLicense(string productId)
        {
            // The purchase flow is handled by InAppPurchaseHandler; its result is returned
            // unchanged.
            var ret = await InAppPurchaseHandler.PurchaseLicense(productId);
            return ret;
        }
    }


    /// <summary>
    /// Plays an audio stream with MediaPlayer and returns once playback completes or is cancelled.
    /// It throws on a player error.
    /// </summary>
    static class AudioPlayer
    {
        public static async Task PlayAudio(Stream stream, CancellationToken cancellationToken)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
            Android.Media.MediaPlayer player = null;

            // The handlers use tcs? and TrySet so that events arriving after tcs is cleared, or
            // after it was already completed, do nothing.
            EventHandler onCompletion = (sender, args) =>
            {
                tcs?.TrySetResult(true);
            };

            EventHandler<Android.Media.MediaPlayer.ErrorEventArgs> onError = (sender, args) =>
            {
                tcs?.TrySetException(new Exception($"MediaPlayer Error '{args.What}'"));
            };

            string tempFile = null;
            try
            {
                // The stream is copied synchronously to a temp file because MediaPlayer is given a
                // file path as its data source.
                tempFile = Path.GetTempFileName();
                using (FileStream fs = new FileStream(tempFile, FileMode.Create, FileAccess.Write))
                {
                    stream.CopyTo(fs);
                }

                player = new Android.Media.MediaPlayer();
                player.Completion += onCompletion;
                player.Error += onError;

                player.SetDataSource(tempFile);
                // Prepare is synchronous, so the file is ready to play before Start is called.
                player.Prepare();
                player.Start();

                // Cancellation stops the player and completes the task normally, so the caller
                // sees no OperationCanceledException. The registration is disposed once playback
                // ends.
                using (var registration = cancellationToken.Register(() =>
                {
                    try
                    {
                        player?.Stop();
                    }
                    catch
                    {
                    }

                    tcs?.TrySetResult(true);
                }))
                {
                    await tcs.Task;
                }

                // Clears tcs so that the handlers do nothing if they fire later.
                tcs = null;
            }
            finally
            {
                // Runs on every exit path, including a failed Prepare: it removes the handlers,
                // then releases and disposes the player. The temp file is deleted even when
                // playback failed.
                if (player != null)
                {
                    // unsubscribe from events
                    player.Completion -= onCompletion;
                    player.Error -= onError;

                    player.Release();
                    player.Dispose();
                    player = null;
                }

                if (tempFile != null && File.Exists(tempFile))
                {
                    File.Delete(tempFile);
                }
            }
        }
    }
}
