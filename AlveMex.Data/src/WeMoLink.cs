/*
 * Device source for a bridge, with a fixed description and logo that are excluded from the XML.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class WeMoLink : BaseDeviceSource
    {
        #region constants
        /// <summary>
        /// Device type URN for the bridge, in the urn:domain:device:type:version form.
        /// </summary>
        public const string Urn = "urn:Belkin:device:bridge:1";
        #endregion

        #region data properties
        [XmlIgnore]
        public override string Description { get { return "WeMo Link"; } }

        [XmlIgnore]
        public override string Logo { get { return "wemo.png"; } }

        /// <summary>
        /// Saved as an XML attribute but shown read-only in the editor.
        /// </summary>
        [XmlAttribute]
        [Editor(EditorType.ReadOnly)]
        public string UDN { get; set; }
        #endregion
    }
}
