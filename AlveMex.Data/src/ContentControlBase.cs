/*
 * A shared base for controls that hold one child control. It supplies the Content slot plus the
 * Appearing, Disappearing, Padding and FontFamily attributes, which derived types such as
 * ScrollViewer and View serialize along with their own members. Being abstract, it is never
 * created as a root itself, so a document must use a concrete derived element. Every value here
 * travels either as an attribute string or as the single child element, and no conversion happens
 * in this class.
 */
namespace AlveMex.Data
{
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Content is typed as BaseControl1, the same base this class derives from. That lets any
    /// listed control nest inside, including another ContentControlBase such as ScrollViewer, so
    /// single-child containers can wrap each other to any depth.
    /// </summary>
    public abstract class ContentControlBase : BaseControl1, IContentControl
    {
        /// <summary>
        /// Appearing is stored as raw attribute text and is not resolved or checked here. An absent
        /// attribute leaves it null, and a null value writes no attribute.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Appearing { get; set; }

        /// <summary>
        /// Disappearing follows the same rule as Appearing. The two are independent, so either may
        /// appear in the XML without the other.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Disappearing { get; set; }

        /// <summary>
        /// Content takes a single child, chosen by element name from the types listed below. Each
        /// child must be in the AlveMex namespace, or it is skipped on read. Writing a Content
        /// whose runtime type is not listed throws. The same list appears on Panel and
        /// AlveMexContentPage; a control added to only one of them is accepted by that container
        /// and refused by the others.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(typeof(Button), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(Canvas), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(Grid), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(StackPanel), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(WrapPanel), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(ComboBox), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(GridView), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(ImageButton), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(ImageElement), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(Label), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(DigitalClock), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(Rectangle), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(Ellipse), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(Slider), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(ToggleSwitch), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(TextBox), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(WebImage), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(WebBrowser), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(PageBrowser), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(MediaBrowser), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(MediaElement), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(DeviceBrowser), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(ColorWheel), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(ScrollViewer), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(ColorPicker), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(ColorTemperaturePicker), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(RadioButton), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [System.Xml.Serialization.XmlElementAttribute(typeof(IconElement), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        public BaseControl1 Content { get; set; }

        /// <summary>
        /// Padding is kept as raw text, for instance "4" or "4,8,4,8", with no parsing or range
        /// check in this class.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Padding { get; set; }
        
        /// <summary>
        /// FontFamily is stored as plain text on the container itself. Nothing in this class copies
        /// it onto Content.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FontFamily { get; set; }
    }
}
