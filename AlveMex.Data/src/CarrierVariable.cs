/*
 * Abstract base for client-source variables; Parent, Category, Identifier and Attribute are each
 * saved as XML attributes alongside the inherited Name and ValueChanged.
 */
using System;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public abstract class CarrierVariable : BaseDeviceVariable
    {
        [XmlAttribute]
        public string Parent { get; set; }
        [XmlAttribute]
        public CarrierCategory Category { get; set; }
        [XmlAttribute]
        public string Identifier { get; set; }
        [XmlAttribute]
        public string Attribute { get; set; }

        protected CarrierVariable()
        {
        }
    }
}
