using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Base for every variable that a source exposes. Only Name and ValueChanged are written as XML
    /// attributes here. Each derived type must also be listed as an XmlArrayItem on
    /// BaseDeviceSource.Variables, or serialization fails for it.
    /// </summary>
    public class BaseDeviceVariable
    {
        /// <summary>
        /// gets or sets the name
        /// </summary>
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// gets or sets the value changed handler
        /// </summary>
        [XmlAttribute]
        public string ValueChanged { get; set; }

        /// <summary>
        /// default constructor
        /// </summary>
        public BaseDeviceVariable()
        {
        }

        /// <summary>
        /// The back-reference to the owning source is excluded from XML, so it is null after
        /// deserialization until something sets it.
        /// </summary>
        [XmlIgnore]
        public BaseDeviceSource _owner { get; set; } = null;

        /// <summary>
        /// shallow copy constructor
        /// </summary>
        public BaseDeviceVariable ShallowCopy()
        {
            // The copy shares _owner with the original.
            return (BaseDeviceVariable)this.MemberwiseClone();
        }
    }
}
