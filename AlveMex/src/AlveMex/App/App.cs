using AlveMex.App.Pages;
using AlveMex.Communication;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

// The designer (006), the headless host and the tests subclass the manager and start the app.
[assembly: InternalsVisibleTo("AlveMex.Designer")]
[assembly: InternalsVisibleTo("HeadlessHost")]
[assembly: InternalsVisibleTo("AlveMex.Tests")]

namespace AlveMex.App
{
    /// <summary>
    /// The Xamarin.Forms application: owns the manager, the comm service and the shell
    /// (Pages.MainPage), runs the idle timer and raises Sleeping/Resuming.
    /// </summary>
    internal class App : Application
    {
        private CancellationTokenSource _sleepCts = new CancellationTokenSource();
        private int _idleTimeout;
        private int _idleTimerVersion;
        private bool _isIdle;
        private bool _idleDimEnabled;
        private float _brightnessBeforeIdle = -1;
        private Page _settingsPage;

        public static new App Current => Application.Current as App;

        public static DeviceService CommService { get; private set; }

        public AppManagerBase Manager { get; }

        public bool IsDesigner { get; }

        public event EventHandler Sleeping;
        public event EventHandler Resuming;

        public App(AppManagerBase manager, bool isDesigner)
        {
            Manager = manager;
            IsDesigner = isDesigner;
            AppManagerBase.Current = manager;

            CommService = new DeviceService(manager);
            CommService.AuthorizationRequested += manager.OnAuthorizationRequested;
            CommService.AddDialogRequested(manager.OnDialogRequested);
            CommService.AddChanged(manager.OnDeviceSettingsChanged);

            MainPage = new MainPage();
        }

        public new MainPage MainPage
        {
            get { return base.MainPage as MainPage; }
            set { base.MainPage = value; }
        }

        public MainDetailPage DetailPage => MainPage?.Detail;

        public Page SettingsPage => _settingsPage ?? (_settingsPage = new SettingsPage());

        /// <summary>
        /// Only the business edition has a login page; null otherwise.
        /// </summary>
        public Page LoginPage { get; private set; }

        public CancellationToken SleepCancellationToken => _sleepCts.Token;

        /// <summary>
        /// The UI scale from the preferences, in percent (100 = 1.0).
        /// </summary>
        public double Scale => AlveMex.Settings.AppSettings.Scale / 100.0;

        public double MediumZoomFactor()
        {
            return Scale;
        }

        /// <summary>
        /// Builds the pages of the loaded project into the shell.
        /// </summary>
        public async Task LoadUI()
        {
            LoginPage = AlveMex.Settings.AppSettings.BusinessEdition ? new LoginPageBE() : null;
            _settingsPage = null;

            await MainPage.Update();
        }

        /// <summary>
        /// Drops the pages of the previous project.
        /// </summary>
        public Task ResetUI()
        {
            MainPage.Flyout.Reset();
            MainPage.Detail.ClearCache();
            return Task.FromResult(0);
        }

        public Task ReplaceRoot(string fileName)
        {
            return DetailPage.ReplaceRoot(fileName);
        }

        public async void GoToLoginPage()
        {
            await DetailPage.ReplaceRoot(LoginPage ?? SettingsPage);
        }

        public void UpdateSettingsPage()
        {
            (_settingsPage as SettingsPage)?.Update();
        }

        /// <summary>
        /// Sets the idle timeout in milliseconds (0 turns idle detection off) and restarts it.
        /// </summary>
        public void IdleTimerChange(int milliseconds)
        {
            _idleTimeout = milliseconds;
            IdleTimerChange();
        }

        /// <summary>
        /// Restarts the idle timer; a running idle state ends.
        /// </summary>
        public void IdleTimerChange()
        {
            int version = ++_idleTimerVersion;

            if (_isIdle)
                UpdateAppIsIdle(false);

            if (_idleTimeout > 0)
            {
                Device.StartTimer(TimeSpan.FromMilliseconds(_idleTimeout), () =>
                {
                    if (version == _idleTimerVersion)
                    {
                        UpdateAppIsIdle(true);
                        DetailPage?.GetCurrentPageController()?.Triggers.RunIdleEvents();
                    }
                    return false;
                });
            }
        }

        public void IdleDimEnable(bool enable)
        {
            _idleDimEnabled = enable;
        }

        /// <summary>
        /// Writes the system variable "App.IsIdle" and dims the screen while idle when enabled.
        /// </summary>
        public async void UpdateAppIsIdle(bool isIdle)
        {
            bool changed = _isIdle != isIdle;
            _isIdle = isIdle;

            if (changed && _idleDimEnabled)
            {
                if (isIdle)
                {
                    _brightnessBeforeIdle = Manager.GetScreenBrightness();
                    Manager.SetScreenBrightness(0);
                }
                else
                {
                    Manager.SetScreenBrightness(_brightnessBeforeIdle);
                }
            }

            try
            {
                await CommService.SetVariableValueAsync("App.IsIdle", isIdle ? "True" : "False");
            }
            catch
            {
            }
        }

        public void DisplayToast(string text)
        {
            Manager.ShowToast(text);
        }

        /// <summary>
        /// Runs a script with the named elements of the context as variables.
        /// </summary>
        public void RunScript(string script, ContextControllerBase contextController, IDictionary<string, object> variables)
        {
            var scriptVariables = new Dictionary<string, object>();

            if (contextController != null)
            {
                foreach (var child in contextController.Children)
                {
                    scriptVariables[child.Key] = new UIObjectWrapper(child.Value);
                }
            }

            if (variables != null)
            {
                foreach (var variable in variables)
                {
                    scriptVariables[variable.Key] = variable.Value;
                }
            }

            CommService.StartScript(script, scriptVariables);
        }

        public static void TryRunOnMainThread(Action action)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    action();
                }
                catch
                {
                }
            });
        }

        protected override void OnSleep()
        {
            _sleepCts.Cancel();
            Sleeping?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnResume()
        {
            _sleepCts.Dispose();
            _sleepCts = new CancellationTokenSource();
            Resuming?.Invoke(this, EventArgs.Empty);
        }
    }
}
