/*
 * One name and value pair for an HTTP request header, both stored as XML attributes.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class HttpHeader
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }
}
