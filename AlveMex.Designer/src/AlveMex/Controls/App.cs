/*
 * A static front end through which the designer hosts a Xamarin.Forms app preview and queries
 * device sources. It keeps one Helpers instance and one Application, both created in Init, and
 * most members pass straight through to that Helpers instance or to DesignerExtensions. Init must
 * run first: apart from the two navigation getters, every member that uses the Helpers instance
 * calls it without a null check. Run then sets the project path, loads pages and device sources on
 * a worker thread, hands the start options to the Helpers instance, and applies the theme before
 * loading the app.
 */
using AlveMex.App;
using AlveMex.Data;
using App.Converters;
using AlveMex.Forms.Platform.WPF;
using AlveMex.Forms.Platform.Windows;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Xamarin.Forms.Internals;

namespace AlveMex.Controls
{
    static class App
    {
        /// <summary>
        /// Created in Init and passed to manager.Init; nothing else here reads it.
        /// </summary>
        static Xamarin.Forms.Application app;
        /// <summary>
        /// Null until Init runs.
        /// </summary>
        static AlveMex.Forms.Platform.Windows.Helpers manager;

        public static void ExtractToDirectory(Stream stream, string directory)
        {
            AppManagerBase.ExtractToDirectory(stream, directory);
        }

        /// <summary>
        /// Returns null when Init has not run or when no page is present, because of the
        /// null-conditional chain.
        /// </summary>
        public static object GetSelectedNavigationItem()
        {
            return manager?.GetPage()?.SelectedNavigationItem;
        }

        /// <summary>
        /// Same null chain as GetSelectedNavigationItem, so null means "unknown" rather than false.
        /// </summary>
        public static bool? GetIsNavigationPaneOpen()
        {
            return manager?.GetPage()?.IsNavigationPaneOpen;
        }

        /// <summary>
        /// Requires Init to have run; manager is used without a null check.
        /// </summary>
        public static void SetLogger(System.Windows.Controls.TextBox textBox)
        {
            manager.LogTextBox = textBox;
        }

        public static void ClearLog()
        {
            manager.ClearLog();
        }

        public static bool GetSupportsGetDevices(ISourceInfo sourceType)
        {
            return DesignerExtensions.GetSupportsGetDevices(sourceType);
        }

        /// <summary>
        /// False for HTTP, TCP, MQTT, virtual, Crestron, Russound and KNX sources and their
        /// subclasses. The GCDevice test compares exact types, so a subclass of GCDevice still
        /// returns true. A null source passes every `is` test and then throws at GetType.
        /// </summary>
        public static bool GetSupportsDeviceObjects(BaseDeviceSource source)
        {
            return !(source is HttpClient || source is TcpClient || source is MqttClient || source is VirtualDevice || source is CrestronController 
                || source.GetType() == typeof(GCDevice) || source is RussoundController || source is KnxClient);
        }

        public static bool GetSupportsAutoGenData (BaseDeviceSource source)
        {
            return DesignerExtensions.GetCanSyncDeviceObjectsData(source);
        }

        /// <summary>
        /// The cast picks the ISourceInfo overload of DesignerExtensions, so both overloads give
        /// the same description.
        /// </summary>
        public static string GetDeviceDescription(BaseDeviceSource source)
        {
            return DesignerExtensions.GetDeviceDescription((ISourceInfo)source);
        }

        public static string GetDeviceDescription(ISourceInfo sourceType)
        {
            return DesignerExtensions.GetDeviceDescription(sourceType);
        }

        public static string GetDeviceIcon(ISourceInfo sourceType)
        {
            return DesignerExtensions.GetDeviceIcon(sourceType);
        }

        /// <summary>
        /// Tests run top to bottom and the first match wins. If one listed type derives from
        /// another, its place in this list decides which variable type comes back. A null or
        /// unlisted source falls through to NotSupportedException.
        /// </summary>
        public static Type GetVariableType(BaseDeviceSource source)
        {
            if (source is HeosClient) return typeof(HeosVariable);
            if (source is IscpClient) return typeof(IscpVariable);
            if (source is AugustHomeClient) return typeof(AugustHomeVariable);
            if (source is AssureLinkClient) return typeof(AssureLinkVariable);
            if (source is CasetaClient) return typeof(CasetaVariable);
            if (source is KasaClient) return typeof(KasaVariable);
            if (source is EvolutionConnexClient) return typeof(EvolutionConnexVariable);
            if (source is InfinityTouchClient) return typeof(InfinityTouchVariable);
            if (source is HomeSeerClient) return typeof(HomeSeerVariable);
            if (source is Directv) return typeof(DirectvVariable);
            if (source is WebOSTV) return typeof(WebOSTVVariable);
            if (source is FghcClient) return typeof(FghcVariable);
            if (source is MyQGateway) return typeof(MyQVariable);
            if (source is HoneywellTccIntl) return typeof(HoneywellTccIntlVariable);
            if (source is NetatmoClient) return typeof(NetatmoVariable);
            if (source is ZipatoClient) return typeof(ZipatoVariable);
            if (source is LutronTelnetClient) return typeof(LutronTelnetVariable);
            if (source is NexiaClient) return typeof(NexiaVariable);
            if (source is VirtualDevice) return typeof(VirtualDeviceVariable);
            if (source is VeraController) return typeof(VeraControllerVariable);
            if (source is CrestronController) return typeof(CrestronControllerVariable);
            if (source is KnxClient) return typeof(KnxVariable);
            if (source is NestThermostat) return typeof(NestThermostatVariable);
            if (source is NestClient) return typeof(NestClientVariable);
            if (source is Dropcam) return typeof(DropcamVariable);
            if (source is ArloClient) return typeof(ArloVariable);
            if (source is LyricThermostat) return typeof(LyricThermostatVariable);
            if (source is HoneywellTccClient) return typeof(HoneywellTccVariable);
            if (source is HoneywellTccThermostat) return typeof(HoneywellTccThermostatVariable);
            if (source is IPCamera) return typeof(IPCameraVariable);
            if (source is DMReceiver) return typeof(DMReceiverVariable);
            if (source is YamahaReceiver) return typeof(YamahaReceiverVariable);
            if (source is YamahaMusicCast) return typeof(YamahaMusicCastVariable);
            // GlobalCacheClient and GCDevice share GCVariable, as do the two SmartThings types
            // below.
            if (source is GlobalCacheClient) return typeof(GCVariable);
            if (source is GCDevice) return typeof(GCVariable);
            if (source is SmartThingsHub) return typeof(SmartThingsVariable);
            if (source is SmartThingsClient) return typeof(SmartThingsVariable);
            if (source is WinkHub) return typeof(WinkVariable);
            if (source is HarmonyHub) return typeof(HarmonyVariable);
            if (source is HttpClient) return typeof(HttpVariable);
            if (source is TcpClient) return typeof(TcpVariable);
            if (source is MqttClient) return typeof(MqttVariable);
            if (source is EcobeeThermostat) return typeof(EcobeeThermostatVariable);
            if (source is UpnpMediaRenderer1) return typeof(UpnpMediaRenderer1Variable);
            if (source is UpnpMediaServer1) return typeof(UpnpMediaServer1Variable);
            if (source is Sonos) return typeof(SonosVariable);
            if (source is UpnpBelkinLightSwitch1) return typeof(UpnpBelkinLightSwitch1Variable);
            if (source is WemoClient) return typeof(WemoClientVariable);

            // Any source that is a UpnpRootDevice stops here with UpnpDeviceVariable. That
            // includes any later-listed UPnP type that derives from it, which would then never
            // reach its own line.
            if (source is UpnpRootDevice) return typeof(UpnpDeviceVariable);
            if (source is UpnpBelkinDimmer1) return typeof(UpnpBelkinDimmer1Variable);
            if (source is UpnpBelkinInsight1) return typeof(UpnpBelkinInsight1Variable);
            if (source is WeMoLink) return typeof(WeMoLinkVariable);
            if (source is UpnpBelkinSwitch1) return typeof(UpnpBelkinSwitch1Variable);
            if (source is UpnpDimmableLight1) return typeof(UpnpDimmableLight1Variable);
            if (source is UpnpBinaryLight1) return typeof(UpnpBinaryLight1Variable);
            if (source is HueBridge) return typeof(HueVariable);
            if (source is LifxClient) return typeof(LifxVariable);
            if (source is LightifyClient) return typeof(LightifyVariable);
            if (source is InsteonHub) return typeof(InsteonVariable);
            if (source is RussoundController) return typeof(RussoundVariable);
            if (source is TuyaClient) return typeof(TuyaVariable);
             

            // Reached for null and for any source type not listed above.
            throw new NotSupportedException();

        }

        public static void CopyDeviceSettingsForNameChange(string oldName, string newName)
        {
            DesignerExtensions.CopyDeviceSettingsForNameChange(oldName, newName);
        }

        /// <summary>
        /// Order matters. Forms.Init is given the assembly containing ButtonRenderer so renderers
        /// from that assembly are registered before any page is built. The page is attached as
        /// RootPage before the Helpers instance and the app exist, and manager.Init runs last
        /// because it needs the control, the app and the edit service together.
        /// </summary>
        public static void Init(MobileDeviceControl deviceControl, IObjectEditService objectEditService)
        {
            Xamarin.Forms.Forms.Init(new[] { typeof(ButtonRenderer).Assembly });
            IconConverterManager.Converter = new ProjectIconConverter();
            Xamarin.Forms.Platform.WPF.WindowsPage page = new Xamarin.Forms.Platform.WPF.WindowsPage(deviceControl);
            deviceControl.RootPage = page;
            manager = new AlveMex.Forms.Platform.Windows.Helpers();
            app = new AlveMex.App.App(manager, true);
            manager.Init(deviceControl, app, objectEditService);
        }

        /// <summary>
        /// Sets the path on both the Helpers instance and the image source lookup.
        /// SetImageDirectory below changes only the image path.
        /// </summary>
        public static void SetProjectPath(string projectPath)
        {
            manager.SetProjectPath(projectPath);
            FileImageSourceExtensions.ProjectPath = projectPath;
        }

        /// <summary>
        /// Errors never leave this method: any exception, including one from the background
        /// loading, is shown as a toast, so the returned Task completes normally.
        /// </summary>
        public static async Task Run(string projectPath, NavigationPage startPage, object selectedNavigationItem, string fallbackPage, bool isNavigationPaneOpen, bool isSettingsVisible)
        {
         
            SetProjectPath(projectPath);

            try
            {
               
                // Pages and sources load on the thread pool to keep the UI thread free. The await
                // makes the steps below see the loaded data.
                await Task.Run(async () =>
                {
                    manager.LoadProjectPages();
                    manager.DesignerLoadSources(); 
                });

                

                // Falls back to the stored MainPage.xaml data. `as` yields null if that data is
                // not a NavigationPage, so StartPage can still end up null.
                if (startPage == null)
                    startPage = DesignerExtensions.GetPageData("MainPage.xaml") as NavigationPage;

                manager.StartPage = startPage;

                manager.SelectedNavigationItem = selectedNavigationItem;
                manager.FallbackPage = fallbackPage;
                manager.IsNavigationPaneOpen = isNavigationPaneOpen;
                manager.IsSettingsVisible = isSettingsVisible;

                // Set only after every start option is assigned; the catch block sets it back to
                // false.
                manager.readyToLoad = true;

                // Applied on both the success and failure paths, so the preview is themed even
                // when loading fails.
                SetAppTheme();
                manager.LoadApp2();
            }
            catch (Exception ex)
            {
                // The flag is reset here because the failure may come after it was set to true.
                manager.readyToLoad = false;
                SetAppTheme();
                manager.DisplayToast(ex.Message);

            }
        }

        /// <summary>
        /// Reloads device sources on the calling thread, unlike Run, which loads them on a worker
        /// thread.
        /// </summary>
        public static void LoadDeviceServiceSources()
        {
            manager.DesignerLoadSources();
        }

        public static void DeleteDeviceSource(BaseDeviceSource sourceData)
        {
            DesignerExtensions.DeleteDeviceSource(sourceData);
        }

        public static async Task RefreshHostAddressListIfNeeded()
        {
            await DesignerExtensions.RefreshHostAddressListIfNeeded();
        }

        /// <summary>
        /// Reads DesignerSettings.Current on each call, so the latest profile, orientation and
        /// accent colour are used.
        /// </summary>
        static void SetAppTheme()
        {
            var settings = DesignerSettings.Current;    
            manager.SetAppTheme(settings.SimulatorProfile, settings.IsLandscape, settings.AccentColor);
        }

        /// <summary>
        /// Requires Init; awaits the Helpers instance's unload.
        /// </summary>
        public static async Task Stop()
        {
            await manager.Unload();
        }

        /// <summary>
        /// Changes only where file images are resolved; the Helpers instance keeps its project
        /// path.
        /// </summary>
        public static void SetImageDirectory(string path)
        {
            FileImageSourceExtensions.ProjectPath = path;
        }

        /// <summary>
        /// Adds a view-to-renderer mapping to the Xamarin.Forms registrar, so later pages use the
        /// given renderer for that view type.
        /// </summary>
        public static void RegisterRenderer(Type tview, Type trender)
        {
            Registrar.Registered.Register(tview, trender);
        }

        public static IReadOnlyDictionary<string, object> AutoGenerateTemplates()
        {
            return DesignerExtensions.AutoGenerateTemplates();
        }

        public static Task GetDevices(ISourceInfo sourceType)
        {
            return DesignerExtensions.GetDevices(sourceType);
        }

        public static IEditor CreateEditor(BaseDeviceSource source, BaseDeviceVariable variable)
        {
            return DesignerExtensions.CreateEditor(source, variable);
        }

        public static IEditor CreateEditor(BaseDeviceSource source, Device device)
        {
            return DesignerExtensions.CreateEditor(source, device);
        }
            
        public static IEditor CreateSourceEditor(BaseDeviceSource source)
        {
            return DesignerExtensions.CreateSourceEditor(source);
        }

        public static Task<AlveMex.Data.Plugin> CreatePlugin(string code)
        {
            return DesignerExtensions.CreatePlugin(code);
        }

        public static Task SyncDeviceObjects(BaseDeviceSource source)
        {
            return DesignerExtensions.SyncDeviceObjects(source);
        }

        public static void UpgradeDevicesFileIfNecessary(bool saveFile)
        {
        }

        /// <summary>
        /// Forwards to the Helpers instance; requires Init.
        /// </summary>
        public static void LoadData()
        {
            manager.LoadData();
        }

    }
}
