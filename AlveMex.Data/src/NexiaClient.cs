/*
 * Persists a NexiaClient source's mobile id, API key and refresh rate as XML attributes, while the
 * description and logo are fixed and not stored.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class NexiaClient : BaseDeviceSource {
        [XmlIgnore]
        public override string Description =>
            "Nexia";

        [XmlIgnore]
        public override string Logo =>
            "nexia.png";

        [XmlAttribute]
        [Editor(EditorType.ReadOnly)]
        public string MobileId {
            get { return this.mobileId; }
            set { SetProperty(ref this.mobileId, value); }
        }

        /// <summary>
        /// ApiKey is still written to XML even though its editor type is Unavailable.
        /// </summary>
        [XmlAttribute]
        [Editor(EditorType.Unavailable)]
        public string ApiKey {
            get { return this.apiKey; }
            set { SetProperty(ref this.apiKey, value); }
        }

        /// <summary>
        /// The 5000 initializer survives deserialization when the RefreshRate attribute is absent,
        /// because XmlSerializer only overwrites the attributes it finds.
        /// </summary>
        [XmlAttribute]
        public int RefreshRate { get; set; } = 5000;

        private string mobileId;
        private string apiKey;
    }
}
