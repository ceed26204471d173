/*
 * Binding holds one Path attribute. MultiBinding pairs a StringFormat with Binding child elements,
 * which are named in the XAML presentation namespace.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace AlveMex.Data
{
    public class Binding
    {
        [XmlAttribute]
        public string Path { get; set; }
    }
    public class MultiBinding
    {
        [XmlAttribute]
        public string StringFormat { get; set; }
        [XmlElement(nameof(Binding), Namespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation")]
        public List<Binding> Bindings { get; set; }
    }
}
