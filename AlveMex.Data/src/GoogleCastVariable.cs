/*
 * Variable naming a Google Cast device by Id and selecting one GoogleCastAttribute, both stored as
 * XML attributes.
 */
using System;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class GoogleCastVariable : BaseDeviceVariable
    {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public GoogleCastAttribute Attribute { get; set; }
    }
}
