/*
 * Lists every supported device source in a collection view and, when one is tapped, runs discovery
 * for it and registers whatever it finds. A tap goes through CollectionView_ItemClicked, which may
 * stop early with an explanatory alert or ask the user to pick a sub-type before it calls
 * AutomaticallyAddDevices. That method shows a progress page and passes the page's cancellation
 * token to DeviceManager discovery. It then saves the devices file and starts the new sources, and
 * when the page was opened for a group it also adds the found devices to that group. Errors other
 * than cancellation end up as an alert showing the exception message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Communication;
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Essentials;
using View = Xamarin.Forms.View;
using EvolutionConnexClient = AlveMex.Data.EvolutionConnexClient;
using InfinityTouchClient = AlveMex.Data.InfinityTouchClient;
using DoorBird = AlveMex.Data.DoorBird;
using FghcClient = AlveMex.Data.FghcClient;
using HeosClient = AlveMex.Data.HeosClient;
using HomeAssistant = AlveMex.Data.HomeAssistant;
using IPCamera = AlveMex.Data.IPCamera;
using KnxClient = AlveMex.Data.KnxClient;
using LifxClient = AlveMex.Data.LifxClient;
using MqttClient = AlveMex.Data.MqttClient;
using MyQGateway = AlveMex.Data.MyQGateway;
using NetatmoClient = AlveMex.Data.NetatmoClient;
using LightifyClient = AlveMex.Data.LightifyClient;
using HueBridge = AlveMex.Data.HueBridge;
using HarmonyHub = AlveMex.Data.HarmonyHub;
using HomeSeerClient = AlveMex.Data.HomeSeerClient;
using WebOSTV = AlveMex.Data.WebOSTV;
using ZipatoClient = AlveMex.Data.ZipatoClient;
using CasetaClient = AlveMex.Data.CasetaClient;
using Directv = AlveMex.Data.Directv;
using VeraController = AlveMex.Data.VeraController;
using KasaClient = AlveMex.Data.KasaClient;
using Ewelink = AlveMex.Data.Ewelink;
using HubitatHub = AlveMex.Data.HubitatHub;
using WinkHub = AlveMex.Data.WinkHub;
using NestClient = AlveMex.Data.NestClient;
using Sonos = AlveMex.Data.Sonos;
using AugustHomeClient = AlveMex.Data.AugustHomeClient;
using EcobeeThermostat = AlveMex.Data.EcobeeThermostat;
using InsteonHub = AlveMex.Data.InsteonHub;
using NexiaClient = AlveMex.Data.NexiaClient;
using TuyaClient = AlveMex.Data.TuyaClient;
using SmartThingsHub = AlveMex.Data.SmartThingsHub;

namespace AlveMex.App.Pages
{
    class AddDevicePage : ContentPage
    {

        private bool ShowMoreButton = true;

        /// <summary>
        /// Shared by every row template; it turns a whole source object into that source's logo
        /// icon.
        /// </summary>
        private static readonly CompanyLogoIconConverter _deviceLogoConverter;

        /// <summary>
        /// Newly found devices are also added to this group. It is null when the page was opened
        /// without one, and then only the devices file is saved.
        /// </summary>
        private Group TargetGroup;

        /// <summary>
        /// Built once per process in the static constructor and shared by every page instance; the
        /// list order is the order shown on screen.
        /// </summary>
        private static readonly List<ISourceInfo> _visibleDevices;

        static AddDevicePage()
        {
            // Set to true when the app version string begins with "2"; it removes the GoogleCast
            // entry and is passed on to LutronDevice.
            bool checkWIndowsForLegacyApps = false;

            // Any failure while reading the version is swallowed and leaves the flag false, so the
            // full list is shown.
            try
            {
                if (AppInfo.VersionString.StartsWith("2"))
                {
                    checkWIndowsForLegacyApps = true;
                }
            }
            catch { }

            _visibleDevices = new List<ISourceInfo>();
            _visibleDevices.Add(new AlveMex.Data.AlexaVoiceService());
            _visibleDevices.Add(new AugustHomeClient());
            _visibleDevices.Add(new EvolutionConnexClient());
            _visibleDevices.Add(new InfinityTouchClient());
            _visibleDevices.Add(new DenonDevice());
            _visibleDevices.Add(new Directv());
            _visibleDevices.Add(new DoorBird());
            _visibleDevices.Add(new EcobeeThermostat());
            _visibleDevices.Add(new Ewelink());
            _visibleDevices.Add(new FghcClient());
            _visibleDevices.Add(new GlobalCacheClient());
            if (!checkWIndowsForLegacyApps)
                _visibleDevices.Add(new AlveMex.Data.GoogleCast());
            _visibleDevices.Add(new HeosClient());
            _visibleDevices.Add(new HomeAssistant());
            _visibleDevices.Add(new HomeSeerClient());
            _visibleDevices.Add(new HoneywellDevice());
            _visibleDevices.Add(new HubitatHub());
            _visibleDevices.Add(new InsteonHub());
            _visibleDevices.Add(new IntegraDevice());
            _visibleDevices.Add(new IPCamera());
            _visibleDevices.Add(new KasaClient());
            _visibleDevices.Add(new KnxClient());
            _visibleDevices.Add(new WebOSTV());
            _visibleDevices.Add(new LifxClient());
            _visibleDevices.Add(new HarmonyHub());
            _visibleDevices.Add(new LutronDevice(checkWIndowsForLegacyApps));
            _visibleDevices.Add(new MarantzDevice());
            _visibleDevices.Add(new MqttClient());
            _visibleDevices.Add(new MyQGateway());
            _visibleDevices.Add(new NetatmoClient());
            _visibleDevices.Add(new NexiaClient());
            _visibleDevices.Add(new OnkyoDevice());
            _visibleDevices.Add(new AlveMex.Data.Onvif());
            _visibleDevices.Add(new LightifyClient());
            _visibleDevices.Add(new HueBridge());
            _visibleDevices.Add(new PioneerDevice());
            // Tuya appears twice: this entry uses the Smart Life app, the later one uses the default.
            _visibleDevices.Add(new TuyaClient { App = TuyaApp.SmartLife });
            _visibleDevices.Add(new SmartThingsHub());
            _visibleDevices.Add(new Sonos());
            _visibleDevices.Add(new TuyaClient());
            _visibleDevices.Add(new Dlna());
            _visibleDevices.Add(new VeraController());
            _visibleDevices.Add(new WeMoDevice());
            _visibleDevices.Add(new WinkHub());
            _visibleDevices.Add(new YamahaDevice());
            _visibleDevices.Add(new ZipatoClient());
            _deviceLogoConverter = new CompanyLogoIconConverter();
        }

        public AddDevicePage(Group targetGroup)
        {
            this.Title = AlveMex.Data.Translations.Translations.Get("Add a device");
            Padding = ControlFactory.CreateThickness(0, 0, 0, 0);
            BackgroundColor = Color.Transparent;
            ShowMoreButton = true;
            Content = CreateContent();
            // CreateContent runs before TargetGroup is set; that order is harmless because the
            // group is only read later, when an item is tapped.
            this.TargetGroup = targetGroup;
            PageExtensions.SetUseSafeArea(this);
        }

        private View CreateContent()
        {
            ExtendedCollectionView cv = ControlFactory.CreateCollectionView(44);
            cv.SelectionMode = SelectionMode.None;
            cv.BackgroundColor = Color.Transparent;
            cv.ItemClicked += CollectionView_ItemClicked;
            cv.ItemTemplate = GenerateDefaultTemplate_NEW("Logo", "Description");
            cv.ItemsSource = _visibleDevices;
            cv.Margin = ControlFactory.CreateThickness(0, 0, 0, 0);
            return cv;
        }


        /// <summary>
        /// Each row binds its icon to the item itself (path "."), so the converter receives the
        /// whole source object. Its text is bound to the property named by namePath, "Description"
        /// when called from CreateContent. Logos keep their colours, and the row height of 44
        /// matches the collection view's item size.
        /// </summary>
        public DataTemplate GenerateDefaultTemplate_NEW(string iconPath, string namePath)
        {
            return new DataTemplate(() =>
            {
                IconAndTextControl ctrl = ControlFactory.CreateLabelWithIcon();
                ctrl.SetBinding(IconAndTextControl.IconProperty, ".", converter: _deviceLogoConverter);
                ctrl.SetBinding(IconAndTextControl.TextProperty, namePath);
                ctrl.ShowIconAsMonochrome = false;
                ctrl.HeightRequest = 44;
                return ctrl;
            });
        }

        internal static async void Show(Group targetGroup = null)
        {
            // The page is pushed only when settings access is granted; otherwise nothing happens.
            if (await App.Current.Manager.AuthorizeSettingsAccess())
                await App.Current.Manager.PushPage(new AddDevicePage(targetGroup));
        }

        private async void CollectionView_ItemClicked(object sender, object e)
        {
            ISourceInfo sourceInfo = e as ISourceInfo;
            ISourceInfo selectedSource = sourceInfo;

            // These two sources cannot be set up from this page. The user is pointed to the
            // designer program, optionally opens its download site, and the tap ends there.
            if (selectedSource is KnxClient || selectedSource is MqttClient)
            {
                string message = selectedSource.Description + " devices are supported but at this time they must be configured with the AlveMex Designer.  The designer program can be downloaded from our website & installed on a Windows PC.";
                var answer = await App.Current.Manager.DisplayAlert(null, message, "Visit Website", "Close");
                if (answer == true)
                    await Xamarin.Essentials.Launcher.OpenAsync("https://designer-download.example/");
                return;
            }
            else if (selectedSource is NestClient)
            {
                var message = "Please choose the type of account you use to sign into & control your Nest devices.";
                var type = await App.Current.Manager.DisplayAlert(null, message, "Nest Account", "Google Account");
                // True (the first button) continues to discovery. False (the second button) shows
                // an explanation and stops. Any other result stops without a message.
                if (type != true)
                {
                    if (type == false)
                    {
                        message = "Sorry.  At this time, only Nest devices linked to a Nest account can be added to the AlveMex.  The app will not be able to add devices that are linked to a Google account.  Please check back for future updates.";
                        await App.Current.Manager.DisplayAlert(null, message, null, "OK");
                    }
                    return;
                }
            }
            {
                // A source with sub-types asks the user to pick one; choices are keyed by each
                // child's Description. The chosen child replaces selectedSource for every later
                // step. A cancelled sheet, or a reply that is not a key, returns without doing
                // anything.
                if (sourceInfo is ISourceChildTypes childSource)
                {
                    string message = childSource.GetChildTypesMessage();
                    var childTypes = childSource.GetChildTypes();
                    Dictionary<string, ISourceInfo> actions = childTypes.ToSafeDictionary(x => x.Description, y => y);
                    var result = await DisplayActionSheet(message, "Cancel", null, actions.Keys.ToArray());
                    if (result == null || !actions.TryGetValue(result, out selectedSource))
                        return;
                }
                if (selectedSource is CasetaClient)
                {
                    var appVersion = Xamarin.Essentials.AppInfo.VersionString;
                    // The block applies only on UWP with a version string starting with "2"; other
                    // platforms and versions go on to discovery.
                    if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.UWP && appVersion != null && appVersion.StartsWith("2"))
                    {
                        await App.Current.Manager.DisplayAlert(null, "Sorry, Lutron Caseta is not compatible with app version 2. Please download the version 3 from the store. Windows 10 version 1709 (OS build 16299) or newer is required.", null, "OK");
                        return;
                    }
                }
                try
                {
                    // The host address list is refreshed before discovery starts. If the refresh
                    // fails, discovery is skipped and the error is reported like any other.
                    await NetworkInformation.RefreshHostAddressList();
                    await AutomaticallyAddDevices(selectedSource);
                }
                catch (TaskCanceledException)
                {
                }
                catch (Exception ex)
                {
                    await App.Current.Manager.DisplayAlert(null, ex.Message, null, "OK");
                }
            }
        }

        internal async Task AutomaticallyAddDevices(ISourceInfo sourceInfo)
        {
            // The progress page owns the cancellation token, so cancelling on that page stops the
            // discovery call below.
            var getSources = new GetAvailableSourcesPage();
            var token = getSources.CancellationToken;
            await App.Current.Manager.PushPage(getSources);
            bool popped = false;
            try
            {
                AddSourcesResult result = await DeviceManager.AutomaticallyAddDevices(sourceInfo, token);
                // A null result skips all saving and starting; finally then pops the progress
                // page.
                if (result != null)
                {
                    if (result.NewSources.OfType<AlveMex.Communication.AlexaVoiceService>().Any())
                    {
                        App.Current.DetailPage.UpdateAlexaButtonVisibility();
                    }

                    if (TargetGroup != null)
                    {
                        foreach (var sdd in result.NewDevices)
                        {
                            IEnumerable<string> members;
                            // For HomeAssistant sources nothing is filtered, so every device is
                            // added to the group. Otherwise members holds the member ids of every
                            // DeviceGroup in the same batch. It is a deferred query, so it is
                            // evaluated again for each Contains call.
                            if (sourceInfo is HomeAssistant)
                                members = null;
                            else
                                members = sdd.OfType<DeviceGroup>().SelectMany(x => x.GetMembersArray());
                            foreach (var device in sdd)
                            {
                                // Only objects whose exact type is Device are skipped; subclasses
                                // are added even when a group lists their Id. Example: a batch
                                // holding a group that lists ids "a" and "b", plus plain devices
                                // "a", "b" and "c", adds the group and "c".
                                if (device.GetType() == typeof(AlveMex.Data.Device) && members != null && members.Contains(device.Id))
                                    continue; //Don't add devices that are members of a group.
                                TargetGroup.Devices.Add(new GroupDevice { DeviceName = device.Name, Device = device });
                            }
                        }
                        // Rooms are saved only when a group was changed, while the devices file
                        // below is saved for every non-null result.
                        AppManagerBase.Current.SaveRoomsFileForNormal();
                    }
                    App.Current.Manager.SaveDevicesFileForNormal();
                    var cancelToken = DeviceService.Current.StopCancellationToken;
                    // The HTTP server check runs on a thread-pool thread and is awaited before the
                    // new sources start. Both use the service's stop token, not the discovery
                    // token.
                    await Task.Run(() => DeviceService.Current.StartHttpServerIfNeeded(cancelToken));
                    foreach (var newSource in result.NewSources)
                    {
                        newSource.Start(cancelToken);
                    }
                    // The progress page is popped here, and finally does not pop it again. On
                    // success this happens before the no-devices check throws.
                    await App.Current.Manager.PopPage();
                    popped = true;

                    // An empty device list counts as a failure even though new sources may already
                    // be saved and started. result.Error is used as the message when it is not
                    // empty.
                    if (!result.NewDevices.Any())
                    {
                        if (!string.IsNullOrEmpty(result.Error))
                        {
                            throw new Exception(result.Error);
                        }
                        else
                        {
                            throw new Exception("Failed to find any new devices.  Please make sure they are powered on.");
                        }
                    }
                }
            }
            catch
            {
                // After a cancellation, any exception is swallowed and the method returns
                // normally, not only TaskCanceledException. Otherwise the exception propagates to
                // the caller, which shows it.
                if (token.IsCancellationRequested)
                {
                    return;
                }
                else
                {
                    throw;
                }
            }
            finally
            {
                // The page is popped here only if the success path has not done so, so the
                // progress page is removed exactly once.
                if (!popped)
                    await App.Current.Manager.PopPage();
            }
        }

        private async void ShowMoreMessage()
        {
            // Shows the same designer prompt as the KnxClient and MqttClient case, but opens the
            // site with Device.OpenUri without awaiting it.
            var message = "More devices are supported but at this time they must be configured with the AlveMex Designer.  The designer program can be downloaded from our website & installed on a Windows PC.";
            var answer = await App.Current.Manager.DisplayAlert(null, message, "Visit Website", "Close");
            if (answer == true)
                Xamarin.Forms.Device.OpenUri(new Uri("https://designer-download.example/"));

            return;
        }
    }
}
