using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Root of the devices file: every device source of the project with its devices and variables.
    /// Each source is written as an element named after its class, so every source type that can be
    /// saved must be listed on Sources.
    /// </summary>
    [XmlRoot(ElementName = "Devices")]
    public class Devices
    {
        public const string FileName = "Devices.xml";

        /// <summary>
        /// Shared instance, replaced by every Load and LoadDefault. Reset sets it to null.
        /// </summary>
        public static Devices Current { get; private set; }

        public static void Reset()
        {
            Current = null;
        }

        public static void LoadDefault()
        {
            Current = new Devices();
            Current.Sources = new ObservableCollection<BaseDeviceSource>();
        }

        public static void Load(Stream stream)
        {
            var deserializer = new XmlSerializer(typeof(Devices));

            var value = (Devices)deserializer.Deserialize(stream);

            Current = value;
        }

        public static void Load(Devices value)
        {
            Current = value;
        }

        [XmlAttribute]
        public string Version { get; set; }

        [XmlArray]
        [XmlArrayItem(typeof(AlexaVoiceService))]
        [XmlArrayItem(typeof(ArloClient))]
        [XmlArrayItem(typeof(AssureLinkClient))]
        [XmlArrayItem(typeof(AugustHomeClient))]
        [XmlArrayItem(typeof(CasetaClient))]
        [XmlArrayItem(typeof(CrestronController))]
        [XmlArrayItem(typeof(Directv))]
        [XmlArrayItem(typeof(DMReceiver))]
        [XmlArrayItem(typeof(DoorBird))]
        [XmlArrayItem(typeof(Dropcam))]
        [XmlArrayItem(typeof(EcobeeThermostat))]
        [XmlArrayItem(typeof(EvolutionConnexClient))]
        [XmlArrayItem(typeof(Ewelink))]
        [XmlArrayItem(typeof(FghcClient))]
        [XmlArrayItem(typeof(GCDevice))]
        [XmlArrayItem(typeof(GlobalCacheClient))]
        [XmlArrayItem(typeof(GoogleCast))]
        [XmlArrayItem(typeof(HarmonyHub))]
        [XmlArrayItem(typeof(HeosClient))]
        [XmlArrayItem(typeof(HomeAssistant))]
        [XmlArrayItem(typeof(HomeSeerClient))]
        [XmlArrayItem(typeof(HoneywellTccClient))]
        [XmlArrayItem(typeof(HoneywellTccIntl))]
        [XmlArrayItem(typeof(HoneywellTccThermostat))]
        [XmlArrayItem(typeof(HttpClient))]
        [XmlArrayItem(typeof(HubitatHub))]
        [XmlArrayItem(typeof(HueBridge))]
        [XmlArrayItem(typeof(IPCamera))]
        [XmlArrayItem(typeof(InfinityTouchClient))]
        [XmlArrayItem(typeof(InsteonHub))]
        [XmlArrayItem(typeof(IscpClient))]
        [XmlArrayItem(typeof(KasaClient))]
        [XmlArrayItem(typeof(KnxClient))]
        [XmlArrayItem(typeof(LifxClient))]
        [XmlArrayItem(typeof(LightifyClient))]
        [XmlArrayItem(typeof(LutronTelnetClient))]
        [XmlArrayItem(typeof(LyricThermostat))]
        [XmlArrayItem(typeof(MqttClient))]
        [XmlArrayItem(typeof(MyQGateway))]
        [XmlArrayItem(typeof(NestClient))]
        [XmlArrayItem(typeof(NestThermostat))]
        [XmlArrayItem(typeof(NetatmoClient))]
        [XmlArrayItem(typeof(NexiaClient))]
        [XmlArrayItem(typeof(Onvif))]
        [XmlArrayItem(typeof(PandoraRadio))]
        [XmlArrayItem(typeof(Plugin))]
        [XmlArrayItem(typeof(RussoundController))]
        [XmlArrayItem(typeof(SmartThingsClient))]
        [XmlArrayItem(typeof(SmartThingsHub))]
        [XmlArrayItem(typeof(Sonos))]
        [XmlArrayItem(typeof(SpotifyMusic))]
        [XmlArrayItem(typeof(TcpClient))]
        [XmlArrayItem(typeof(TuneInRadio))]
        [XmlArrayItem(typeof(TuyaClient))]
        [XmlArrayItem(typeof(UpnpBelkinDimmer1))]
        [XmlArrayItem(typeof(UpnpBelkinInsight1))]
        [XmlArrayItem(typeof(UpnpBelkinLightSwitch1))]
        [XmlArrayItem(typeof(UpnpBelkinSwitch1))]
        [XmlArrayItem(typeof(UpnpBinaryLight1))]
        [XmlArrayItem(typeof(UpnpDimmableLight1))]
        [XmlArrayItem(typeof(UpnpMediaRenderer1))]
        [XmlArrayItem(typeof(UpnpMediaServer1))]
        [XmlArrayItem(typeof(UpnpRootDevice))]
        [XmlArrayItem(typeof(VeraController))]
        [XmlArrayItem(typeof(VirtualDevice))]
        [XmlArrayItem(typeof(WeMoLink))]
        [XmlArrayItem(typeof(WebOSTV))]
        [XmlArrayItem(typeof(WemoClient))]
        [XmlArrayItem(typeof(WinkHub))]
        [XmlArrayItem(typeof(YamahaMusicCast))]
        [XmlArrayItem(typeof(YamahaReceiver))]
        [XmlArrayItem(typeof(ZipatoClient))]
        public ObservableCollection<BaseDeviceSource> Sources { get; set; } = new ObservableCollection<BaseDeviceSource>();

        /// <summary>
        /// Returns the first device of any source whose Name matches case-sensitively, or null when
        /// none does or nothing is loaded.
        /// </summary>
        public static Device GetDevice(string name)
        {
            TryFindDevice(name, out _, out var device);
            return device;
        }

        /// <summary>
        /// Skips null sources and device lists. On a match, returns the device with the source that
        /// holds it; otherwise both outputs are null.
        /// </summary>
        public static bool TryFindDevice(string name, out BaseDeviceSource source, out Device device)
        {
            if (Current?.Sources != null)
            {
                foreach (var eachSource in Current.Sources)
                {
                    if (eachSource?.Devices != null)
                    {
                        foreach (var eachDevice in eachSource.Devices)
                        {
                            if (eachDevice.Name == name)
                            {
                                source = eachSource;
                                device = eachDevice;
                                return true;
                            }
                        }
                    }
                }
            }
            source = null;
            device = null;
            return false;
        }
    }
}
