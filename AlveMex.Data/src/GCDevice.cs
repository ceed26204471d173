/*
 * Describes a network device source whose host name and port are saved as XML attributes;
 * description and logo are fixed and excluded from XML.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class GCDevice : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description => "Global Caché";

        [XmlIgnore]
        public override string Logo => "global_cache.png";

        [XmlAttribute]
        public string HostName { get; set; }

        /// <summary>
        /// Matching the initializer, DefaultValue lets XmlSerializer omit Port while it is still
        /// 4998.
        /// </summary>
        [Editor(EditorType.Unavailable)]
        [XmlAttribute]
        [DefaultValue(4998)]
        public int Port { get; set; } = 4998;
    }
}
