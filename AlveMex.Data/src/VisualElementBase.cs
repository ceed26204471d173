using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// The base for visual elements.
    /// </summary>
    public abstract class VisualElementBase : ElementBase
    {
        /// <summary>
        /// Width of the element.
        /// </summary>
        [XmlAttribute]
        public string Width { get; set; }

        /// <summary>
        /// Height of the element.
        /// </summary>
        [XmlAttribute]
        public string Height { get; set; }

        /// <summary>
        /// Element opacity.
        /// </summary>
        [XmlAttribute]
        public string Opacity { get; set; }

        /// <summary>
        /// Element rotation in angles.
        /// </summary>
        [XmlAttribute]
        public string Rotation { get; set; }

        /// <summary>
        /// Determines whether the control can receive input or produce user event data.
        /// </summary>
        [XmlAttribute]
        public string IsHitTestVisible { get; set; }

        /// <summary>
        /// Determines whether a UIElement is visible.
        /// </summary>
        [XmlAttribute]
        public string IsVisible { get; set; }

        /// <summary>
        /// Determines whether a control is available to be clicked or activated.
        /// </summary>
        [XmlAttribute]
        public string IsEnabled { get; set; }
    }
}
