using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Defines column properties for a Grid.
    /// </summary>
    public class ColumnDefinition : ElementBase
    {
        /// <summary>
        /// Column width value or binding.
        /// </summary>
        [XmlAttribute]
        public string Width { get; set; }
        /// <summary>
        /// Triggers.
        /// </summary>
        [XmlIgnore]
        public override List<TriggerBase> Triggers { get; set; }
    }
}
