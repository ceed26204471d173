/*
 * Abstract base for a device source: an XML-serialized container holding the source's devices and
 * variables, with a name and a display name. Name and DisplayName are stored through the inherited
 * SetProperty. Description, Logo and DefaultDisplayName are virtual getters that subclasses
 * override with constant text. The constructor reads DefaultDisplayName, which by default returns
 * Description, so the subclass overrides decide the initial DisplayName before any deserialized
 * value replaces it. CompareTo orders sources by Name, and ShallowCopy duplicates the object while
 * still sharing its collections.
 */
using System;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public abstract class BaseDeviceSource : BindableBase, ISourceInfo, IComparable
    {
        /// <summary>
        /// Backing field for Name, written only through SetProperty in the Name setter.
        /// </summary>
        private string name;
        /// <summary>
        /// Backing field for DisplayName; the constructor fills it before any other code sets it.
        /// </summary>
        private string displayName;

        /// <summary>
        /// get the default display name of the source instance.
        /// this will be written to new instances of sources.
        /// </summary>
        public virtual string DefaultDisplayName { get { return Description; } }

        /// <summary>
        /// get/set the display name of the device
        /// </summary>
        [XmlAttribute]
        public string DisplayName { get { return displayName; } set { SetProperty(ref displayName, value); } }

        /// <summary>
        /// get the description of the device type. this
        /// is displayed when you want to add new devices. 
        /// examples: "Samsung TV" or "SVS SoundPath Ambient"
        /// </summary>
        public virtual string Description { get; }

        /// <summary>
        /// Get the file name of a logo image
        /// </summary>
        public virtual string Logo { get; }

        /// <summary>
        /// Runtime-only flag: XmlIgnore keeps it out of saved XML, so a freshly loaded source has
        /// it false.
        /// </summary>
        [XmlIgnore]
        public bool Editing { get; set; }

        /// <summary>
        /// get/set the name of the device
        /// </summary>
        [XmlAttribute]
        public string Name { get { return name; } set { SetProperty(ref name, value); } }

        /// <summary>
        /// gets or sets all devices whose source are of this type
        /// </summary>
        [XmlArray]
        [XmlArrayItem(typeof(Device))]
        [XmlArrayItem("Group", typeof(DeviceGroup))]
        [XmlArrayItem("Scene", typeof(DeviceScene))]
        public ExtendedObservableCollection<Device> Devices { get; set; } = new ExtendedObservableCollection<Device>();

        /// <summary>
        /// get or set the variables for this source
        /// </summary>
        [XmlArray("Variables")]
        [XmlArrayItem(typeof(HeosVariable))]
        [XmlArrayItem(typeof(IscpVariable))]
        [XmlArrayItem(typeof(AugustHomeVariable))]
        [XmlArrayItem(typeof(AssureLinkVariable))]
        [XmlArrayItem(typeof(CasetaVariable))]
        [XmlArrayItem(typeof(EwelinkVariable))]
        [XmlArrayItem(typeof(KasaVariable))]
        [XmlArrayItem(typeof(ArloVariable))]
        [XmlArrayItem(typeof(EvolutionConnexVariable))]
        [XmlArrayItem(typeof(InfinityTouchVariable))]
        [XmlArrayItem(typeof(HomeSeerVariable))]
        [XmlArrayItem(typeof(DirectvVariable))]
        [XmlArrayItem(typeof(WebOSTVVariable))]
        [XmlArrayItem(typeof(FghcVariable))]
        [XmlArrayItem(typeof(NetatmoVariable))]
        [XmlArrayItem(typeof(ZipatoVariable))]
        [XmlArrayItem(typeof(LutronTelnetVariable))]
        [XmlArrayItem(typeof(NexiaVariable))]
        [XmlArrayItem(typeof(NestThermostatVariable))]
        [XmlArrayItem(typeof(NestClientVariable))]
        [XmlArrayItem(typeof(DropcamVariable))]
        [XmlArrayItem(typeof(LyricThermostatVariable))]
        [XmlArrayItem(typeof(HoneywellTccVariable))]
        [XmlArrayItem(typeof(HoneywellTccIntlVariable))]
        [XmlArrayItem(typeof(HoneywellTccThermostatVariable))]
        [XmlArrayItem(typeof(CrestronControllerVariable))]
        [XmlArrayItem(typeof(KnxVariable))]
        [XmlArrayItem(typeof(HttpVariable))]
        [XmlArrayItem(typeof(TcpVariable))]
        [XmlArrayItem(typeof(MqttVariable))]
        [XmlArrayItem(typeof(DMReceiverVariable))]
        [XmlArrayItem(typeof(YamahaReceiverVariable))]
        [XmlArrayItem(typeof(YamahaMusicCastVariable))]
        [XmlArrayItem(typeof(VeraControllerVariable))]
        [XmlArrayItem(typeof(VirtualDeviceVariable))]
        [XmlArrayItem(typeof(GCVariable))]
        [XmlArrayItem(typeof(MyQVariable))]
        [XmlArrayItem(typeof(SmartThingsVariable))]
        [XmlArrayItem(typeof(WinkVariable))]
        [XmlArrayItem(typeof(HubitatVariable))]
        [XmlArrayItem(typeof(HarmonyVariable))]
        [XmlArrayItem(typeof(EcobeeThermostatVariable))]
        [XmlArrayItem(typeof(UpnpVariable))]
        [XmlArrayItem(typeof(UpnpMediaRenderer1Variable))]
        [XmlArrayItem(typeof(SonosVariable))]
        [XmlArrayItem(typeof(UpnpMediaServer1Variable))]
        [XmlArrayItem(typeof(UpnpBelkinLightSwitch1Variable))]
        [XmlArrayItem(typeof(WemoClientVariable))]
        [XmlArrayItem(typeof(UpnpBelkinDimmer1Variable))]
        [XmlArrayItem(typeof(UpnpBelkinSwitch1Variable))]
        [XmlArrayItem(typeof(UpnpBelkinInsight1Variable))]
        [XmlArrayItem(typeof(WeMoLinkVariable))]
        [XmlArrayItem(typeof(UpnpDimmableLight1Variable))]
        [XmlArrayItem(typeof(UpnpBinaryLight1Variable))]
        [XmlArrayItem(typeof(UpnpDeviceVariable))]
        [XmlArrayItem(typeof(PluginVariable))]
        [XmlArrayItem(typeof(HueVariable))]
        [XmlArrayItem(typeof(LifxVariable))]
        [XmlArrayItem(typeof(LightifyVariable))]
        [XmlArrayItem(typeof(InsteonVariable))]
        [XmlArrayItem(typeof(RussoundVariable))]
        [XmlArrayItem(typeof(TuyaVariable))]
        [XmlArrayItem(typeof(DoorbirdVariable))]
        [XmlArrayItem(typeof(HomeAssistantVariable))]
        public ExtendedObservableCollection<BaseDeviceVariable> Variables { get; set; } = new ExtendedObservableCollection<BaseDeviceVariable>();

        /// <summary>
        /// default constructor
        /// </summary>
        public BaseDeviceSource()
        {
            // This virtual call runs the most derived override, even though the subclass
            // constructor body has not run yet. A subclass that overrides DefaultDisplayName gets
            // that text, one that overrides only Description gets its Description, and one that
            // overrides neither gets null. XmlSerializer runs this constructor before reading
            // attributes, so a saved DisplayName attribute then replaces this default.
            this.DisplayName = DefaultDisplayName;
        }

        /// <summary>
        /// Orders sources by Name using string.CompareTo, which is culture-sensitive. This source's
        /// Name must be non-null, while another source with a null Name sorts before this one.
        /// </summary>
        public int CompareTo(object obj)
        {
            // A null argument sorts first, so a source compares greater than null.
            if (obj == null) return 1;

            // Subclasses of BaseDeviceSource are accepted; any other object type throws
            // ArgumentException below.
            BaseDeviceSource otherDeviceSource = obj as BaseDeviceSource;
            if (otherDeviceSource != null)
                return this.Name.CompareTo(otherDeviceSource.Name);
            else
                throw new ArgumentException("Object is not a BaseDeviceSource");
        }

        /// <summary>
        /// shallow copy constructor
        /// </summary>
        public BaseDeviceSource ShallowCopy()
        {
            // MemberwiseClone copies every field of the runtime type, including fields declared in
            // subclasses such as CarrierClient's username. The copy shares the same Devices and
            // Variables collection instances, so adding or removing items through the copy changes
            // the original as well.
            return (BaseDeviceSource)this.MemberwiseClone();
        }
    }
}
