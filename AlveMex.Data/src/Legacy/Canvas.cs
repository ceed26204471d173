/*
 * Container control whose children are kept in one untyped list. The children are serialized
 * directly inside the Canvas element with no wrapper, and each child's element name is its type
 * name in the control namespace. Visibility and the background appearance use Canvas.X property
 * elements. The allowed child types are the same as Grid's.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class Canvas : BaseControl1
    {
        /// <summary>
        /// Each XmlElement(typeof) entry lets XmlSerializer write an item as an element named after
        /// its type, and turn that element name back into the type when reading. A Label child
        /// therefore becomes a Label element. An object whose type is not listed cannot be
        /// serialized, and an element that is not listed is skipped rather than added. Adding a
        /// control type means adding an entry here and in Grid. Items keep their document order.
        /// </summary>
        [XmlElement(typeof(Button), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(Canvas), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(Grid), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(StackPanel), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(WrapPanel), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(ComboBox), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(GridView), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(ImageButton), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(Image), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(Label), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(HyperlinkButton), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(DigitalClock), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(Rectangle), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(Ellipse), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(Slider), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(ToggleSwitch), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(TextBox), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(WebVideo), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(WebImage), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(WebBrowser), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(PageBrowser), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(MediaBrowser), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(MediaElement), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(MjpegView), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(DeviceBrowser), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(ColorWheel), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(ColorPicker), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(ColorTemperaturePicker), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(RadioButton), Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
        public List<object> Items { get; set; }

        /// <summary>
        /// Property element name for the inherited Visibility.
        /// </summary>
        [XmlElement("Canvas.Visibility")]
        public override VisibilityProperty Visibility { get; set; }
        /// <summary>
        /// Wraps the background color under Canvas.Appearance.
        /// </summary>
        [XmlElement("Canvas.Appearance")]
        public CanvasAppearanceProperty Appearance { get; set; }
    }
}
