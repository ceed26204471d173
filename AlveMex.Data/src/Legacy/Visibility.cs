/*
 * Legacy XML shapes for visibility settings, namely a list of VisibilityCondition entries, a
 * conditions operator, and value and variable strings, all read and written by XmlSerializer.
 */
namespace AlveMex.Data.Legacy
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class Visibility
    {
        /// <summary>
        /// Written as a wrapper element named Visibility.Conditions with one child element per
        /// condition.
        /// </summary>
        [XmlArray("Visibility.Conditions")]
        public List<VisibilityCondition> Conditions { get; set; }

        /// <summary>
        /// As a value-type enum attribute it is always written out, using the member name.
        /// </summary>
        [XmlAttribute]
        public VisibilityConditionOperator ConditionsOperator { get; set; }

        [XmlAttribute]
        public string VisibleValue { get; set; }

        [XmlAttribute]
        public string VisibilityVariable { get; set; }
    }

    /// <summary>
    /// A single condition that pairs a variable name with a value, both stored as attributes.
    /// </summary>
    public class VisibilityCondition
    {
        [XmlAttribute]
        public string VisibleValue { get; set; }

        [XmlAttribute]
        public string Variable { get; set; }
    }
}
