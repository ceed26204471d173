/*
 * Variable that picks one HeosAttribute for the item named by Identifier, both saved as XML
 * attributes.
 */
using System;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class HeosVariable : BaseDeviceVariable
    {
        [XmlAttribute]
        public string Identifier { get; set; }

        [XmlAttribute]
        public HeosAttribute Attribute { get; set; }
    }
}
