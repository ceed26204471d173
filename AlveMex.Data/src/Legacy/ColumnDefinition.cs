/*
 * One grid column with an x:Name. Width is kept as plain text and passed through without parsing.
 */
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class ColumnDefinition
    {
        [XmlAttribute(Namespace = "http://schemas.microsoft.com/winfx/2006/xaml")]
        public string Name { get; set; }
        [XmlAttribute]
        public string Width { get; set; }
    }
}
