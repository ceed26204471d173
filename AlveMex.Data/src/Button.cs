using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// A push button.
    /// </summary>
    public class Button : BaseControl1, IFontControl, ITextControl, IBorderControl
    {
        /// <summary>
        /// Button icon size.
        /// </summary>
        [XmlAttribute]
        public string IconSize { get; set; }
        /// <summary>
        /// The distance between icons and text.
        /// </summary>
        [XmlAttribute]
        public string IconSpacing { get; set; }

        /// <summary>
        /// Horizontal alignment of the Content.
        /// </summary>

        [XmlAttribute]
        public string HorizontalContentAlignment { get; set; }
        /// <summary>
        /// Vertical alignment of the Content.
        /// </summary>
        [XmlAttribute]
        public string VerticalContentAlignment { get; set; }
        /// <summary>
        /// Icon position.
        /// </summary>
        [XmlAttribute]
        public string IconPosition { get; set; }
        /// <summary>
        /// Show icon in monochrome.
        /// </summary>
        [XmlAttribute]
        public string ShowAsMonochrome { get; set; }

        /// <summary>
        /// Text binding.
        /// </summary>
        [XmlElement("Button.Text")]
        public MultiBindingProperty MultiBindingText { get; set; }

        /// <summary>
        /// Text value or binding.
        /// </summary>
        [XmlAttribute]
        public string Text { get; set; }

        /// <summary>
        /// Icon binding.
        /// </summary>
        [XmlAttribute]
        public string Icon { get; set; }

        /// <summary>
        /// Border color binding.
        /// </summary>
        [XmlAttribute]
        public string Border { get; set; }
        /// <summary>
        /// Border thickness binding.
        /// </summary>
        [XmlAttribute]
        public string BorderThickness { get; set; }
        /// <summary>
        /// Border radius binding.
        /// </summary>
        [XmlAttribute]
        public string CornerRadius { get; set; }
        /// <summary>
        /// Checked state of the button.
        /// </summary>
        [XmlAttribute]
        public string IsChecked { get; set; }

        /// <summary>
        ///Repeat interval in frames (not ms)
        /// </summary>
        [XmlAttribute]
        public string RepeatInterval { get; set; }

        /// <summary>
        /// Type of button. Regular, Hold, Checkbox.
        /// </summary>
        [XmlAttribute]
        public string ButtonType { get; set; }
        /// <summary>
        /// Padding in pixels between border and content.
        /// </summary>
        [XmlAttribute]
        public string Padding { get; set; }

        /// <summary>
        /// Background color binding.
        /// </summary>
        [XmlAttribute]
        public string Background { get; set; }

        /// <summary>
        /// Foreground color binding.
        /// </summary>
        [XmlAttribute]
        public string Foreground { get; set; }
        /// <summary>
        /// Gets or sets the boldness of the button's font.
        /// </summary>
        [XmlAttribute]
        public string FontWeight { get; set; }

        /// <summary>
        /// Gets or sets the style in which the Text is displayed.
        /// </summary>
        [XmlAttribute]
        public string FontStyle { get; set; }

        /// <summary>
        /// Gets or sets the size of the text.
        /// </summary>

        [XmlAttribute]
        public string FontSize { get; set; }

        /// <summary>
        /// Gets or sets the font family of the text.
        /// </summary>
        [XmlAttribute]
        public string FontFamily { get; set; }
        /// <summary>
        /// Indicates the behavior related to text decoration such as underline/strikethrough.
        /// </summary>
        [XmlAttribute]
        public string TextDecorations { get; set; }
        /// <summary>
        /// Triggers.
        /// </summary>
        [XmlArray("Button.Triggers")]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }
    }
}
