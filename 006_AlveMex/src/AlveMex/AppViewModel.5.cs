using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using AlveMex.App;
using AlveMex.Data;

namespace AlveMex
{
	public partial class AppViewModel : DependencyObject
	{
		/// <summary>
		/// Opens an existing file from the recent-file list. A path that no longer exists is
		/// reported and then removed from the list.
		/// </summary>
		private async void SaveProjectAsAction(string filePath)
		{
			if (!File.Exists(filePath))
			{
				MessageBox.Show(string.Format(StringTable.qt(1892158426), filePath), StringTable.qt(1892158217), MessageBoxButton.OK, MessageBoxImage.Hand);
				global::App.Converters.RecentFileList.RemoveEntry(filePath);
			}
			else if (Close(true))
			{
				ShowWait = true;
				// Re-adding the entry keeps the recent-file list up to date once the file is being
				// opened.
				global::App.Converters.RecentFileList.AddEntry(filePath);
				EmptyActions.NoOp(filePath);
				string name = Path.GetFileName(filePath);
				ApplyFileInfo(filePath);
				// The stream factory is passed as a delegate, so the file is opened only when
				// SaveFileAsync calls it.
				await SaveFileAsync(name, () => File.OpenRead(filePath), true);
			}
		}

		private async void RefreshMethod(BaseDeviceSource selectedDevice)
		{
			try
			{
				// Plugin sources take the manual path below instead of loading devices from the
				// source.
				if (SourceHelpers.ov(selectedDevice) && selectedDevice.GetType() != typeof(Plugin))
				{
					// The source's device list is loaded behind the busy indicator, and the user
					// then picks one from it. A null pick means the user cancelled, so nothing is
					// added.
					IEnumerable<Device> devices = await TaskExtensions.WithBusyIndicatorResult(DesignerExtensions.GetDevices((ISourceInfo)selectedDevice));
					Device newItem = await DesignerExtensions.GetNewDevice(selectedDevice, devices);
					if (newItem != null)
					{
						AddDevObject(selectedDevice, newItem);
					}
					// Returns even when nothing was picked, so the manual path below only runs for
					// sources that fail the check or for Plugin sources.
					return;
				}
			}
			catch
			{
				// Any failure while loading or picking ends the command silently, without falling
				// back to manual entry.
				return;
			}
			// On the manual path the user edits a blank Device. It is only added if bfu returns
			// true.
			Device newDevice = new Device();
			if (bfu<Device>(newDevice, SourceHelpers.ou(selectedDevice, newDevice), DeviceNames, true))
			{
				// Display names are gathered from every source, not only the selected one, so the
				// generated name is unique across the whole project.
				List<string> names = Devices.Current.Sources.SelectMany((BaseDeviceSource p) => p.Devices).Select((Device p) => p.DisplayName).ToList();
				// GenerateName keeps trying candidates built from the display name until the
				// predicate accepts one, meaning one not already in the list.
				newDevice.Name = DesignerExtensions.GenerateName(newDevice.DisplayName, (string c) => !names.Contains(c));
				((Collection<Device>)selectedDevice.Devices).Add(newDevice);
				RefreshVariableList();
			}
		}

		private async void RefreshDeviceSources(BaseDeviceSource source)
		{
			// The shared source list must point at this view model's sources before synchronizing,
			// because bno works on Devices.Current.
			Devices.Current.Sources = DeviceSources;
			await TaskExtensions.WithBusyIndicatorResult(SourceHelpers.bno(source));
			RefreshAfterSynchronizeDevices();
		}

		/// <summary>
		/// Removes every device of a source. The OK/Cancel confirmation is shown only when
		/// ou(source) is true. Otherwise removal goes ahead without asking.
		/// </summary>
		private async void RemoveAllDevices(ISourceInfo source)
		{
			try
			{
				if (SourceHelpers.ou(source) && MessageBox.Show(Application.Current.MainWindow, StringTable.qt(1892158291), StringTable.qt(1892158217), MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) != MessageBoxResult.OK)
				{
					return;
				}
				await TaskExtensions.WithBusyIndicator(SourceHelpers.bnj(source));
				// The variable list is rebuilt only after removal succeeds. A failure is shown in
				// a message box instead.
				RefreshVariableList();
			}
			catch (Exception ex)
			{
				MessageBox.Show(Application.Current.MainWindow, ex.Message, StringTable.qt(1892158217), MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		/// <summary>
		/// Prepares the designer after the window loads. A failure in bnq is ignored so the rest of
		/// the setup still runs.
		/// </summary>
		public async void OnLoadedAsync()
		{
			try
			{
				await SourceHelpers.bnq();
			}
			catch
			{
			}
			Keyboard.ClearFocus();
			// Navigation selection and pane state are restored only when a value is available, so
			// a null result keeps the current defaults.
			if (SourceHelpers.ou() is object value)
			{
				SelectedNavigationItem = value;
			}
			if (SourceHelpers.bne() is bool value2)
			{
				IsNavigationPaneOpen = value2;
			}
			// Design mode is turned on before XAML design is evaluated. XAML design needs either a
			// loaded content page or a XAML control.
			DesignMode = true;
			IsXamlDesignEnabled = IsContentPageLoaded || IsXamlControl;
			// The collection runs last, after loading has created its temporary objects.
			CollectGarbage();
		}
	}
}
namespace AlveMex.Data
{
	[XmlRoot(ElementName = "ClipboardData")]
	public class ClipboardData
	{
		private string location;

		private object[] items;

		[XmlElement]
		public string Location
		{
			get
			{
				return location;
			}
			set
			{
				location = value;
			}
		}

		/// <summary>
		/// XmlSerializer can only write or read an object in this array if its exact runtime type
		/// is listed here. Any new page, group or device type that can be copied must be added, or
		/// copying it fails at serialization. The order of the attributes does not matter.
		/// </summary>
		[XmlArray]
		[XmlArrayItem(typeof(Tab))]
		[XmlArrayItem(typeof(VoiceCommand))]
		[XmlArrayItem(typeof(Shortcut))]
		[XmlArrayItem(typeof(GroupDevice))]
		[XmlArrayItem(typeof(Group))]
		[XmlArrayItem(typeof(GroupCollection))]
		[XmlArrayItem(typeof(PageLink))]
		[XmlArrayItem(typeof(PageFolder))]
		[XmlArrayItem(typeof(PageGroup))]
		[XmlArrayItem(typeof(PageReference))]
		[XmlArrayItem(typeof(WebOSTV))]
		[XmlArrayItem(typeof(WebOSTVVariable))]
		[XmlArrayItem(typeof(FghcClient))]
		[XmlArrayItem(typeof(FghcVariable))]
		[XmlArrayItem(typeof(AugustHomeClient))]
		[XmlArrayItem(typeof(AugustHomeVariable))]
		[XmlArrayItem(typeof(NestClient))]
		[XmlArrayItem(typeof(NestClientVariable))]
		[XmlArrayItem(typeof(Dropcam))]
		[XmlArrayItem(typeof(DropcamVariable))]
		[XmlArrayItem(typeof(IPCamera))]
		[XmlArrayItem(typeof(HoneywellTccIntl))]
		[XmlArrayItem(typeof(HoneywellTccIntlVariable))]
		[XmlArrayItem(typeof(HoneywellTccClient))]
		[XmlArrayItem(typeof(YamahaReceiver))]
		[XmlArrayItem(typeof(YamahaReceiverVariable))]
		[XmlArrayItem(typeof(IscpClient))]
		[XmlArrayItem(typeof(IscpVariable))]
		[XmlArrayItem(typeof(AssureLinkClient))]
		[XmlArrayItem(typeof(AssureLinkVariable))]
		[XmlArrayItem(typeof(TcpClient))]
		[XmlArrayItem(typeof(TcpVariable))]
		[XmlArrayItem(typeof(DMReceiver))]
		[XmlArrayItem(typeof(DMReceiverVariable))]
		[XmlArrayItem(typeof(KnxClient))]
		[XmlArrayItem(typeof(KnxVariable))]
		[XmlArrayItem(typeof(HttpClient))]
		[XmlArrayItem(typeof(HttpVariable))]
		[XmlArrayItem(typeof(Directv))]
		[XmlArrayItem(typeof(DirectvVariable))]
		[XmlArrayItem(typeof(HubitatHub))]
		[XmlArrayItem(typeof(GCDevice))]
		[XmlArrayItem(typeof(GCVariable))]
		[XmlArrayItem(typeof(UpnpDeviceVariable))]
		[XmlArrayItem(typeof(UpnpRootDevice))]
		[XmlArrayItem(typeof(UpnpBinaryLight1Variable))]
		[XmlArrayItem(typeof(UpnpBinaryLight1))]
		[XmlArrayItem(typeof(UpnpDimmableLight1Variable))]
		[XmlArrayItem(typeof(UpnpDimmableLight1))]
		[XmlArrayItem(typeof(UpnpMediaServer1Variable))]
		[XmlArrayItem(typeof(UpnpMediaServer1))]
		[XmlArrayItem(typeof(UpnpMediaRenderer1Variable))]
		[XmlArrayItem(typeof(UpnpMediaRenderer1))]
		[XmlArrayItem(typeof(UpnpVariable))]
		[XmlArrayItem(typeof(UpnpBelkinDimmer1Variable))]
		[XmlArrayItem(typeof(UpnpBelkinDimmer1))]
		[XmlArrayItem(typeof(UpnpBelkinLightSwitch1Variable))]
		[XmlArrayItem(typeof(UpnpBelkinLightSwitch1))]
		[XmlArrayItem(typeof(UpnpBelkinInsight1Variable))]
		[XmlArrayItem(typeof(UpnpBelkinInsight1))]
		[XmlArrayItem(typeof(UpnpBelkinSwitch1Variable))]
		[XmlArrayItem(typeof(UpnpBelkinSwitch1))]
		[XmlArrayItem(typeof(HomeSeerVariable))]
		[XmlArrayItem(typeof(HomeSeerClient))]
		[XmlArrayItem(typeof(DoorBird))]
		[XmlArrayItem(typeof(DoorbirdVariable))]
		[XmlArrayItem(typeof(SmartThingsVariable))]
		[XmlArrayItem(typeof(SmartThingsClient))]
		[XmlArrayItem(typeof(SmartThingsHub))]
		[XmlArrayItem(typeof(SonosVariable))]
		[XmlArrayItem(typeof(Sonos))]
		[XmlArrayItem(typeof(SpotifyMusic))]
		[XmlArrayItem(typeof(YamahaMusicCast))]
		[XmlArrayItem(typeof(YamahaMusicCastVariable))]
		[XmlArrayItem(typeof(PandoraRadio))]
		[XmlArrayItem(typeof(TuneInRadio))]
		[XmlArrayItem(typeof(AlexaVoiceService))]
		[XmlArrayItem(typeof(NetatmoVariable))]
		[XmlArrayItem(typeof(NetatmoClient))]
		[XmlArrayItem(typeof(ArloClient))]
		[XmlArrayItem(typeof(ArloVariable))]
		[XmlArrayItem(typeof(WemoClient))]
		[XmlArrayItem(typeof(WemoClientVariable))]
		[XmlArrayItem(typeof(WeMoLink))]
		[XmlArrayItem(typeof(WeMoLinkVariable))]
		[XmlArrayItem(typeof(LutronTelnetVariable))]
		[XmlArrayItem(typeof(LutronTelnetClient))]
		[XmlArrayItem(typeof(LyricThermostat))]
		[XmlArrayItem(typeof(LyricThermostatVariable))]
		[XmlArrayItem(typeof(NestThermostat))]
		[XmlArrayItem(typeof(NestThermostatVariable))]
		[XmlArrayItem(typeof(EcobeeThermostat))]
		[XmlArrayItem(typeof(EcobeeThermostatVariable))]
		[XmlArrayItem(typeof(HoneywellTccThermostat))]
		[XmlArrayItem(typeof(HoneywellTccThermostatVariable))]
		[XmlArrayItem(typeof(HoneywellTccVariable))]
		[XmlArrayItem(typeof(Device))]
		[XmlArrayItem(typeof(GoogleCast))]
		[XmlArrayItem(typeof(HarmonyHub))]
		[XmlArrayItem(typeof(HarmonyVariable))]
		[XmlArrayItem(typeof(WinkHub))]
		[XmlArrayItem(typeof(WinkVariable))]
		[XmlArrayItem(typeof(Scene))]
		[XmlArrayItem(typeof(DeviceScene))]
		[XmlArrayItem(typeof(Ewelink))]
		[XmlArrayItem(typeof(GlobalCacheClient))]
		[XmlArrayItem(typeof(CasetaClient))]
		[XmlArrayItem(typeof(CasetaVariable))]
		[XmlArrayItem(typeof(HeosClient))]
		[XmlArrayItem(typeof(HeosVariable))]
		[XmlArrayItem(typeof(InsteonHub))]
		[XmlArrayItem(typeof(InsteonVariable))]
		[XmlArrayItem(typeof(CrestronController))]
		[XmlArrayItem(typeof(CrestronControllerVariable))]
		[XmlArrayItem(typeof(RussoundController))]
		[XmlArrayItem(typeof(RussoundVariable))]
		[XmlArrayItem(typeof(VirtualDevice))]
		[XmlArrayItem(typeof(VirtualDeviceVariable))]
		[XmlArrayItem(typeof(VeraController))]
		[XmlArrayItem(typeof(VeraControllerVariable))]
		[XmlArrayItem(typeof(ZipatoClient))]
		[XmlArrayItem(typeof(ZipatoVariable))]
		[XmlArrayItem(typeof(TuyaClient))]
		[XmlArrayItem(typeof(TuyaVariable))]
		[XmlArrayItem(typeof(MqttClient))]
		[XmlArrayItem(typeof(MqttVariable))]
		[XmlArrayItem(typeof(LifxClient))]
		[XmlArrayItem(typeof(LifxVariable))]
		[XmlArrayItem(typeof(HueBridge))]
		[XmlArrayItem(typeof(HueVariable))]
		[XmlArrayItem(typeof(KasaClient))]
		[XmlArrayItem(typeof(KasaVariable))]
		[XmlArrayItem(typeof(Plugin))]
		[XmlArrayItem(typeof(PluginVariable))]
		[XmlArrayItem(typeof(LightifyClient))]
		[XmlArrayItem(typeof(LightifyVariable))]
		[XmlArrayItem(typeof(InfinityTouchClient))]
		[XmlArrayItem(typeof(InfinityTouchVariable))]
		[XmlArrayItem(typeof(HomeAssistant))]
		[XmlArrayItem(typeof(EvolutionConnexClient))]
		[XmlArrayItem(typeof(EvolutionConnexVariable))]
		[XmlArrayItem(typeof(NexiaClient))]
		[XmlArrayItem(typeof(NexiaVariable))]
		[XmlArrayItem(typeof(MyQGateway))]
		[XmlArrayItem(typeof(MyQVariable))]
		public object[] Items
		{
			get
			{
				return items;
			}
			set
			{
				items = value;
			}
		}
	}
}
