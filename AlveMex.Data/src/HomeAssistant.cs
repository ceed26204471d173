/*
 * Home Assistant source storing external and internal URLs and a UUID as XML attributes, each
 * change going through SetProperty; the Description attributes supply their display labels.
 */
using System.Xml.Serialization;
using System.ComponentModel;

namespace AlveMex.Data
{
    public class HomeAssistant : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description => "Home Assistant";

        [XmlIgnore]
        public override string Logo => "home_assistant.png";

        /// <summary>
        /// Backing fields; the properties below raise change notification through SetProperty.
        /// </summary>
        private string externalUrl;
        private string internalUrl;
        private string uuid;

        [XmlAttribute]
        [Description("External URL")]
        public string ExternalUrl
        {
            get { return externalUrl; }
            set { SetProperty(ref externalUrl, value, nameof(ExternalUrl)); }
        }

        [XmlAttribute]
        [Description("Internal URL")]
        public string InternalUrl
        {
            get { return internalUrl; }
            set { SetProperty(ref internalUrl, value, nameof(InternalUrl)); }
        }

        /// <summary>
        /// Uuid is read-only in the editor but still round-trips through XML, so loading a saved
        /// file restores it.
        /// </summary>
        [XmlAttribute]
        [Editor(EditorType.ReadOnly)]
        [Description("UUID")]
        public string Uuid
        {
            get { return uuid; }
            set { SetProperty(ref uuid, value, nameof(Uuid)); }
        }
    }
}
