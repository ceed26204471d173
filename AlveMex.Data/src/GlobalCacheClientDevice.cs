/*
 * Describes one device attached to a connector by brand, device type and model; each setter goes
 * through SetProperty from BindableBase, and every value is stored as an XML attribute.
 */
namespace AlveMex.Data
{
    public class GlobalCacheClientDevice : BindableBase
    {
        /// <summary>
        /// Backing fields for the bindable properties below; XmlSerializer reaches them only
        /// through the public properties.
        /// </summary>
        private string connector;
        private string brand;
        private string deviceType;
        private string model;

        [System.Xml.Serialization.XmlAttribute]
        public string Connector
        {
            get { return connector; }
            set { SetProperty(ref connector, value, nameof(Connector)); }
        }

        /// <summary>
        /// Brand is the only property in this class given the auto-suggest editor.
        /// </summary>
        [Editor(EditorType.AutoSuggestBox)]
        [System.Xml.Serialization.XmlAttribute]
        public string Brand
        {
            get { return brand; }
            set { SetProperty(ref brand, value, nameof(Brand)); }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string DeviceType
        {
            get { return deviceType; }
            set { SetProperty(ref deviceType, value, nameof(DeviceType)); }
        }

        [System.Xml.Serialization.XmlAttribute]
        public string Model
        {
            get { return model; }
            set { SetProperty(ref model, value, nameof(Model)); }
        }
    }
}
