using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    ///  The base for all display elements.
    /// </summary>
    public abstract class ElementBase : BindableBase
    {
        /// <summary>
        /// Gets or sets the name of this xaml element.
        /// </summary>
        [XmlAttribute(Namespace= "http://schemas.microsoft.com/winfx/2006/xaml")]
        public string Name { get; set; }

        /// <summary>
        /// A list of triggers for this element.
        /// </summary>
        [XmlIgnore]
        public abstract List<TriggerBase> Triggers { get; set; }
    }
}
