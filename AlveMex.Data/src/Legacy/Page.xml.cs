/*
 * Defines the root types for legacy page documents. The three root classes add no members and
 * differ only in their XmlRoot element name and namespace, so each one needs its own
 * XmlSerializer. A document loads only through the serializer whose root matches it exactly.
 * Whichever root succeeds, the result carries the same PageControl data: one child control plus a
 * handful of page-level attributes kept as raw strings.
 */
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    /// <summary>
    /// The root element name and namespace must match the saved file exactly, or XmlSerializer
    /// rejects the document; View and AlveMexPage share the app's own XAML namespace.
    /// </summary>
    [XmlRootAttribute(ElementName="View", Namespace="http://schemas.thealvemex.com/winfx/2015/xaml", IsNullable=false)]
    public class View : PageControl
    {
    }

    /// <summary>
    /// Differs from View only in the root element name. A document written through one of these
    /// roots therefore does not load through the other.
    /// </summary>
    [XmlRootAttribute(ElementName="Page", Namespace="http://schemas.thealvemex.com/winfx/2015/xaml", IsNullable=false)]
    public class AlveMexPage : PageControl
    {
    }

    /// <summary>
    /// Same element name as AlveMexPage but in the standard WPF presentation namespace, so older
    /// page files under that namespace still load.
    /// </summary>
    [XmlRootAttribute(ElementName="Page", Namespace="http://schemas.microsoft.com/winfx/2006/xaml/presentation", IsNullable=false)]
    public class SystemPage : PageControl
    {
    }

    /// <summary>
    /// Shared body of every page root. It has no root attribute of its own, so it is only read or
    /// written through View, AlveMexPage or SystemPage.
    /// </summary>
    public class PageControl
    {

        /// <summary>
        /// Each XmlElement entry names an allowed child by its type name in the given namespace. On
        /// reading, the serializer picks the concrete class from the element's local name; on
        /// writing, it picks the element name from the object's runtime type. A control class not
        /// listed here cannot be read from a page, and assigning one makes serialization throw.
        /// Only a single control is held, so any further controls must live inside a container
        /// control.
        /// </summary>
        [XmlElement(typeof(Button), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(Canvas), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(Grid), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(StackPanel), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(WrapPanel), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(ComboBox), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(GridView), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(ImageButton), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(Image), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(Label), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(HyperlinkButton), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(DigitalClock), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(Rectangle), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(Ellipse), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(Slider), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(ToggleSwitch), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(TextBox), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(WebVideo), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(WebImage), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(WebBrowser), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(PageBrowser), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(MediaBrowser), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(MediaElement), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(MjpegView), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(DeviceBrowser), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(ColorWheel), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(ColorPicker), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(ColorTemperaturePicker), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        [XmlElement(typeof(RadioButton), Namespace="http://schemas.thealvemex.com/winfx/2015/xaml")]
        public BaseControl1 Content {
            get;
            set;
        }

        /// <summary>
        /// Page-level settings are kept exactly as written. A missing attribute leaves null, and a
        /// null value is omitted on write, so round-tripping does not add attributes.
        /// </summary>
        [XmlAttributeAttribute()]
        public string Padding {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string Appearing {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string Disappearing {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string HorizontalScrollBarVisibility {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string VerticalScrollBarVisibility {
            get;
            set;
        }

        /// <summary>
        /// Qualified with a namespace different from the page elements, so it binds to a prefixed
        /// attribute. An unprefixed Name attribute in the file does not match and is not picked up
        /// here.
        /// </summary>
        [XmlAttributeAttribute(Namespace="http://schemas.microsoft.com/winfx/2006/xaml")]
        public string Name {
            get;
            set;
        }
    }
}
