using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Base of item selectors.
    /// </summary>
    public abstract class BaseSelector : BaseControl1, IFontControl, IBorderControl
    {
        /// <summary>
        /// A list of data or items for the selector.
        /// </summary>
        [XmlIgnore]
        public abstract List<ListItem> Items { get; set; }

        /// <summary>
        /// A binding string for data or items.
        /// </summary>
        [XmlAttribute]
        public string ItemsSource { get; set; }
        /// <summary>
        /// A binding string for the selected value.
        /// </summary>
        [XmlAttribute]
        public string SelectedValue { get; set; }

        /// <summary>
        /// Padding of the items.
        /// </summary>
        [XmlAttribute]
        public string ItemPadding { get; set; }

        /// <summary>
        /// Height of all the items.
        /// </summary>
        [XmlAttribute]
        public string ItemHeight { get; set; }
        /// <summary>
        /// The item path of the text binding.
        /// </summary>
        [XmlAttribute]
        public string TextMemberPath { get; set; }

        /// <summary>
        /// The item path of the icon binding.
        /// </summary>
        [XmlAttribute]
        public string IconMemberPath { get; set; }

        /// <summary>
        /// The item path of the selectedValue binding.
        /// </summary>
        [XmlAttribute]
        public string SelectedValuePath { get; set; }

        /// <summary>
        /// Icon position of the items.
        /// </summary>
        [XmlAttribute]
        public string IconPosition { get; set; }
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
        /// Show icon in monochrome.
        /// </summary>
        [XmlAttribute]
        public string ShowAsMonochrome { get; set; }
        /// <summary>
        ///Horizontal alignment of the items inside the ItemsPresenter.
        /// </summary>
        [XmlAttribute]
        public string HorizontalContentAlignment { get; set; }

        /// <summary>
        ///Vertical alignment of the items inside the ItemsPresenter.
        /// </summary>
        [XmlAttribute]
        public string VerticalContentAlignment { get; set; }
        /// <summary>
        /// Background color binding of the control.
        /// </summary>
        [XmlAttribute]
        public string Background { get; set; }

        /// <summary>
        /// Foreground color binding of the control.
        /// </summary>
        [XmlAttribute]
        public string Foreground { get; set; }

        /// <summary>
        /// Border color binding of the control.
        /// </summary>
        [XmlAttribute]
        public string Border { get; set; }
        /// <summary>
        /// Border thickness value as double binding.
        /// </summary>
        [XmlAttribute]
        public string BorderThickness { get; set; }
        /// <summary>
        /// Border radius value as double binding.
        /// </summary>
        [XmlAttribute]
        public string CornerRadius { get; set; }
        /// <summary>
        /// Background color of the items.
        /// </summary>
        [XmlAttribute]
        public string ItemBackground { get; set; }

        /// <summary>
        /// Foreground color of the items.
        /// </summary>
        [XmlAttribute]
        public string ItemForeground { get; set; }

        /// <summary>
        /// Background color of the selected item.
        /// </summary>
        [XmlAttribute]
        public string SelectedItemBackground { get; set; }

        /// <summary>
        /// Foreground color of the selected item.
        /// </summary>
        [XmlAttribute]
        public string SelectedItemForeground { get; set; }

        /// <summary>
        /// Gets or sets the boldness of the selector's font.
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
    }
}
