/*
 * Describes a Plugin source by its file name and a list of name-value settings, and both are
 * serialized.
 */
using System.Collections.ObjectModel;
using System.Xml.Serialization;

namespace AlveMex.Data {

    public class Plugin : BaseDeviceSource {
        [XmlIgnore]
        public override string Description =>
                "Plugin";

        [XmlIgnore]
        public override string Logo =>
                "plugin.png";

        [XmlAttribute]
        public string FileName { get; set; }
        /// <summary>
        /// Settings has no initializer, so it is null on a new Plugin until it is assigned or
        /// filled from XML. Each item is written as a PluginSetting element.
        /// </summary>
        [XmlArray]
        [XmlArrayItem(typeof(PluginSetting))]
        public ObservableCollection<PluginSetting> Settings {
            get;
            set;
        }
    }
}
