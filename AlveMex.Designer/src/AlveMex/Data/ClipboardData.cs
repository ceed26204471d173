using System.Xml.Serialization;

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
