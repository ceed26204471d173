using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

#if NETFX_CORE
#endif

namespace AlveMex.Data
{
    public class VoiceCommandEditor : DefaultEditor
    {
        public override string Title
        {
            get
            {
                return "Voice Command";
            }
        }

        public override string GetDescription()
        {
            return "IMPORTANT : Voice control is currently only supported in the Windows 10 and Windows Phone 8.1 apps.";
        }

        public VoiceCommandEditor(VoiceCommand voiceCommand) : base(voiceCommand)
        {
        }
    }


    public class VoiceCommand
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string ListenFor { get; set; }

        [XmlAttribute]
        public string Feedback { get; set; }

        [XmlAttribute]
        public string Success { get; set; }

        [XmlAttribute]
        public string Failure { get; set; }

        #region [ Command Variable ]

        [XmlAttribute]
        public string CommandVariable { get; set; }

        [XmlAttribute]
        public string CommandValue { get; set; }

        [XmlIgnore]
        public BaseDeviceVariable CommandVariableLink { get; set; }

        #endregion

        [XmlElement(typeof(Data.HeosVariable))]
        [XmlElement(typeof(Data.IscpVariable))]
        [XmlElement(typeof(Data.AugustHomeVariable))]
        [XmlElement(typeof(Data.AssureLinkVariable))]
        [XmlElement(typeof(Data.CasetaVariable))]
        [XmlElement(typeof(Data.EwelinkVariable))]
        [XmlElement(typeof(Data.KasaVariable))]
        [XmlElement(typeof(Data.ArloVariable))]
        [XmlElement(typeof(Data.EvolutionConnexVariable))]
        [XmlElement(typeof(Data.InfinityTouchVariable))]
        [XmlElement(typeof(Data.HomeSeerVariable))]
        [XmlElement(typeof(Data.DirectvVariable))]
        [XmlElement(typeof(Data.WebOSTVVariable))]
        [XmlElement(typeof(Data.FghcVariable))]
        [XmlElement(typeof(Data.NetatmoVariable))]
        [XmlElement(typeof(Data.ZipatoVariable))]
        [XmlElement(typeof(Data.LutronTelnetVariable))]
        [XmlElement(typeof(Data.NexiaVariable))]
        [XmlElement(typeof(Data.NestThermostatVariable))]
        [XmlElement(typeof(Data.NestClientVariable))]
        [XmlElement(typeof(Data.DropcamVariable))]
        [XmlElement(typeof(Data.LyricThermostatVariable))]
        [XmlElement(typeof(Data.HoneywellTccVariable))]
        [XmlElement(typeof(Data.HoneywellTccIntlVariable))]
        [XmlElement(typeof(Data.HoneywellTccThermostatVariable))]
        [XmlElement(typeof(Data.CrestronControllerVariable))]
        [XmlElement(typeof(Data.KnxVariable))]
        [XmlElement(typeof(Data.HttpVariable))]
        [XmlElement(typeof(Data.TcpVariable))]
        [XmlElement(typeof(Data.MqttVariable))]
        [XmlElement(typeof(Data.DMReceiverVariable))]
        [XmlElement(typeof(Data.YamahaReceiverVariable))]
        [XmlElement(typeof(Data.YamahaMusicCastVariable))]
        [XmlElement(typeof(Data.VeraControllerVariable))]
        [XmlElement(typeof(Data.VirtualDeviceVariable))]
        [XmlElement(typeof(Data.GCVariable))]
        [XmlElement(typeof(Data.MyQVariable))]
        [XmlElement(typeof(Data.SmartThingsVariable))]
        [XmlElement(typeof(Data.WinkVariable))]
        [XmlElement(typeof(Data.HarmonyVariable))]
        [XmlElement(typeof(Data.EcobeeThermostatVariable))]
        [XmlElement(typeof(Data.UpnpVariable))]
        [XmlElement(typeof(Data.UpnpMediaRenderer1Variable))]
        [XmlElement(typeof(Data.SonosVariable))]
        [XmlElement(typeof(Data.UpnpMediaServer1Variable))]
        [XmlElement(typeof(Data.UpnpBelkinLightSwitch1Variable))]
        [XmlElement(typeof(Data.WemoClientVariable))]
        [XmlElement(typeof(Data.UpnpBelkinDimmer1Variable))]
        [XmlElement(typeof(Data.UpnpBelkinSwitch1Variable))]
        [XmlElement(typeof(Data.UpnpBelkinInsight1Variable))]
        [XmlElement(typeof(Data.WeMoLinkVariable))]
        [XmlElement(typeof(Data.UpnpDimmableLight1Variable))]
        [XmlElement(typeof(Data.UpnpBinaryLight1Variable))]
        [XmlElement(typeof(Data.UpnpDeviceVariable))]
        [XmlElement(typeof(Data.PluginVariable))]
        [XmlElement(typeof(Data.HueVariable))]
        [XmlElement(typeof(Data.LifxVariable))]
        [XmlElement(typeof(Data.LightifyVariable))]
        [XmlElement(typeof(Data.InsteonVariable))]
        [XmlElement(typeof(Data.RussoundVariable))]
        [XmlElement(typeof(Data.TuyaVariable))]
        [Editor(EditorType.Unavailable)]
        public List<BaseDeviceVariable> Items { get; set; }
    }
}
