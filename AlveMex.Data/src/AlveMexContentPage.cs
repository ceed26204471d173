/*
 * Maps a ContentPage XML document to an object: the root element becomes an AlveMexContentPage,
 * its one allowed child control becomes Content, and its attributes and property elements fill the
 * other members. Reading and writing run through XmlSerializer, steered only by the attributes on
 * these members; the class has no code of its own. Because it derives from PageControlBase rather
 * than ContentControlBase, it declares its own Content, Padding and FontFamily instead of
 * inheriting them. Command bars and triggers sit in wrapper elements named in Owner.Property form,
 * such as ContentPage.Triggers.
 */
namespace AlveMex.Data
{
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Root element ContentPage in the AlveMex namespace. Reading a document whose root element
    /// has another name or namespace into this type throws.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName="ContentPage", Namespace="http://schemas.thealvemex.com/winfx/2015/xaml", IsNullable=false)]
    public class AlveMexContentPage : PageControlBase, IContentControl
    {
        /// <summary>
        /// Each listed type becomes an allowed child element named after that type, in the AlveMex
        /// namespace. Reading picks the type by element name, and a child that is not listed or is
        /// in another namespace is skipped. Writing a Content whose runtime type is not listed
        /// throws. This list repeats the ones on ContentControlBase and Panel; a new control has to
        /// be added to all three to be nestable everywhere.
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
        /// Padding is kept as the raw attribute text. Nothing here parses or checks it, so a value
        /// such as "10,5" is stored and written back unchanged. A null Padding writes no attribute.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Padding { get; set; }
        
        /// <summary>
        /// The base collection is overridden only to give it the wrapper element
        /// ContentPage.PrimaryCommands. Each item inside is an AppBarButton element named after its
        /// type. A null collection writes no wrapper, while an empty one writes an empty wrapper
        /// element.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute("ContentPage.PrimaryCommands")]
        public override System.Collections.ObjectModel.ObservableCollection<AppBarButton> PrimaryCommands { get; set; }
        
        /// <summary>
        /// The layout matches PrimaryCommands, but under the wrapper ContentPage.SecondaryCommands.
        /// The two lists therefore stay apart in the XML and are filled independently on read.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute("ContentPage.SecondaryCommands")]
        public override System.Collections.ObjectModel.ObservableCollection<AppBarButton> SecondaryCommands { get; set; }

        /// <summary>
        /// Only these four trigger kinds are accepted. Each child of ContentPage.Triggers is
        /// matched by the element name of one of these types, and list order follows the XML.
        /// Writing any other TriggerBase subtype in the list throws.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute("ContentPage.Triggers")]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(EventTrigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(MultiDataTrigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(Trigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(DataTrigger))]
        public override System.Collections.Generic.List<TriggerBase> Triggers { get; set; }

        /// <summary>
        /// FontFamily is plain text, stored and written back as read. A null value writes no
        /// attribute.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FontFamily { get; set; }
    }
}
