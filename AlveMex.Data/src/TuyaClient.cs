/*
 * Persists a TuyaClient account's login, country code, region, app and temperature divisor. The
 * App value drives both Description and Logo through GetDescription and GetLogo, so loading a
 * different App changes how the source is labelled.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class TuyaClient : BaseDeviceSource {
        [XmlIgnore]
        public override string Description {
            get { return GetDescription(); }
        }

        [XmlIgnore]
        public override string Logo {
            get { return GetLogo(); }
        }

        /// <summary>
        /// Only TuyaApp.SmartLife yields the Smart Life logo, and every other App value falls
        /// through to the Tuya one; GetDescription below makes the same choice.
        /// </summary>
        public string GetLogo() {
            if (this.App == TuyaApp.SmartLife) {
                return "smart_life.png";
            }
            else {
                return "tuya.png";
            }
        }

        public string GetDescription() {
            if (this.App == TuyaApp.SmartLife) {
                return "Smart Life";
            }
            else {
                return "Tuya";
            }
        }

        [XmlAttribute]
        public string Username { get; set; }
        [XmlAttribute]
        [Editor(EditorType.PasswordBox)]
        public string Password { get; set; }
        /// <summary>
        /// Country is XmlIgnore, so only CountryCode and Region survive a save and load.
        /// </summary>
        [XmlIgnore]
        [Editor(EditorType.ComboBoxAlternate)]
        public string Country { get; set; }
        [XmlAttribute]
        [Editor(EditorType.Unavailable)]
        public string CountryCode { get; set; }
        [XmlAttribute]
        [Editor(EditorType.Unavailable)]
        public TuyaRegion Region { get; set; }
        [XmlAttribute]
        [Editor(EditorType.Unavailable)]
        public TuyaApp App { get; set; }
        /// <summary>
        /// Starts at 1 and stays 1 when the attribute is missing from the XML.
        /// </summary>
        [XmlAttribute]
        public int TemperatureDivisor { get; set; } = 1;
    }
}
