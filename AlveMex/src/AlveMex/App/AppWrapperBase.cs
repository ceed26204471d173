using AlveMex.Communication;
using System;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AlveMex.App
{
    /// <summary>
    /// The "App" object of scripts and of method actions with the target "App". Scripts run on a
    /// pool thread, so the navigation is done on the main thread.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    internal class AppWrapperBase
    {
        private DeviceService _deviceService;

        public void SetDeviceService(DeviceService deviceService)
        {
            _deviceService = deviceService;
        }

        private DeviceService Service => _deviceService ?? App.CommService;

        private static Pages.MainDetailPage DetailPage => App.Current.DetailPage;

        public string GetDeviceAttribute(string name)
        {
            return Service.GetVariableValue(name);
        }

        public void SetDeviceAttribute(string name, string value)
        {
            Service.SetVariableValue(name, value);
        }

        public void ShowToast(string text)
        {
            AppManagerBase.Current.ShowToast(text);
        }

        public void OpenAlexa()
        {
            Device.BeginInvokeOnMainThread(() => AppManagerBase.Current.OpenAlexa());
        }

        public void OpenUri(string uri)
        {
            AppManagerBase.Current.OpenUriOnMainThread(uri);
        }

        public Task GoToPage(string page)
        {
            return Device.InvokeOnMainThreadAsync(() => DetailPage.ReplaceRoot(page));
        }

        public Task GoToGroup(string group)
        {
            return Device.InvokeOnMainThreadAsync(() => DetailPage.GoToGroup(group));
        }

        public Task GoToSettings()
        {
            return Device.InvokeOnMainThreadAsync(() => DetailPage.ReplaceRoot(App.Current.SettingsPage));
        }

        public Task Login()
        {
            return Device.InvokeOnMainThreadAsync(() => App.Current.GoToLoginPage());
        }

        public Task OpenPage(string page)
        {
            return Device.InvokeOnMainThreadAsync(() => DetailPage.OpenPage(page));
        }

        public Task OpenPage(string page, string device)
        {
            return Device.InvokeOnMainThreadAsync(() => DetailPage.OpenPage(page, device));
        }

        public Task ClosePage()
        {
            return Device.InvokeOnMainThreadAsync(() => DetailPage.ClosePage());
        }

        public Task ClosePage(string page)
        {
            return Device.InvokeOnMainThreadAsync(() => DetailPage.ClosePage(page));
        }

        public Task OpenDeviceDetails(string device)
        {
            return Device.InvokeOnMainThreadAsync(() => DetailPage.OpenDeviceDetails(device));
        }

        public Task CloseDeviceDetails(string device)
        {
            return Device.InvokeOnMainThreadAsync(() => DetailPage.CloseDeviceDetails(device));
        }

        public Task PushPage(string page)
        {
            return Device.InvokeOnMainThreadAsync(() => DetailPage.SafePushAsync(page));
        }

        public Task PopPage()
        {
            return Device.InvokeOnMainThreadAsync(() => DetailPage.SafePopAsync());
        }

        public Task PopToRoot()
        {
            return Device.InvokeOnMainThreadAsync(() => DetailPage.SafePopToRootAsync());
        }

        public void OpenNavigationPane()
        {
            Device.BeginInvokeOnMainThread(() => App.Current.MainPage.IsPresented = true);
        }

        /// <summary>
        /// Restarts the sources.
        /// </summary>
        public Task Refresh()
        {
            return AppManagerBase.Current.RestartCommService();
        }

        /// <summary>
        /// Loads the project again.
        /// </summary>
        public Task Reload()
        {
            return Device.InvokeOnMainThreadAsync(() => AppManagerBase.Current.ReloadCurrentProject(false));
        }

        public Task RefreshDevice(string device)
        {
            return RefreshDeviceAsync(device);
        }

        public async Task RefreshDeviceAsync(string device)
        {
            var source = Service.FindDeviceByName(device);

            if (source == null)
                throw new Exception("Device '" + device + "' not found");

            await source.Restart(App.Current.SleepCancellationToken);
        }
    }

    /// <summary>
    /// The target of method actions named "App" (MethodAction), with the script methods.
    /// </summary>
    internal class EventControllerAppWrapper : AppWrapperBase
    {
    }
}
