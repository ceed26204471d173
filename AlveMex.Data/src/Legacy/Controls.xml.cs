/*
 * Maps the legacy page markup for several control types onto plain classes that XmlSerializer
 * reads and writes. None of the classes has any logic of its own. Simple settings become XML
 * attributes named after their properties. Richer settings sit in child elements named
 * Owner.Property; each holds a wrapper type from the properties file, which in turn holds the real
 * value object. The control classes here that derive from BaseControl1 each override Visibility to
 * carry their own element name. Flags, variable references and handler names stay as raw strings,
 * so any parsing or checking happens wherever these objects are consumed.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace AlveMex.Data.Legacy
{
    /// <summary>
    /// Both nested pieces are optional. When ListItem.Image or ListItem.Text is absent, the
    /// property stays null, and a null one is left out when the item is written back.
    /// </summary>
    public class ListItem
    {

        [XmlAttributeAttribute()]
        public string Value {
            get;
            set;
        }

        [XmlElementAttribute("ListItem.Image")]
        public ImageSourceProperty Image {
            get;
            set;
        }

        [XmlElementAttribute("ListItem.Text")]
        public TextSourceProperty Text {
            get;
            set;
        }
    }

    public class MediaBrowser : BaseControl1
    {

        [XmlAttributeAttribute()]
        public string SourceVariable {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string Server {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string Renderer {
            get;
            set;
        }

        /// <summary>
        /// Written as a MediaBrowser.Images element that wraps one MediaObjectImage element per
        /// entry, because no item name is given. An empty wrapper reads as an empty list, while a
        /// missing wrapper leaves the property null, so check for null before iterating.
        /// </summary>
        [XmlArrayAttribute("MediaBrowser.Images")]
        public List<MediaObjectImage> Images {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string RendererVariable {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string ServerVariable {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string ItemCommandVariable {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string ItemClicked {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string Navigated {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string ContainerCommandVariable {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string ContainerIDVariable {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string ContainerTitleVariable {
            get;
            set;
        }

        /// <summary>
        /// Matched against enum member names. Text that matches no member makes deserialization
        /// fail, and an absent attribute leaves the enum's zero value. Being a value type, it is
        /// always written back out.
        /// </summary>
        [XmlAttributeAttribute()]
        public ViewMode View {
            get;
            set;
        }

        /// <summary>
        /// The override only binds the inherited property to this control's own
        /// MediaBrowser.Visibility element; the other controls do the same under their own prefix.
        /// </summary>
        [XmlElementAttribute("MediaBrowser.Visibility")]
        public override VisibilityProperty Visibility {
            get;
            set;
        }

        /// <summary>
        /// The three appearance slots share one wrapper type and differ only in element name, so
        /// each one can be present or null on its own.
        /// </summary>
        [XmlElementAttribute("MediaBrowser.Appearance")]
        public TextAppearanceProperty Appearance {
            get;
            set;
        }

        [XmlElementAttribute("MediaBrowser.ItemAppearance")]
        public TextAppearanceProperty ItemAppearance {
            get;
            set;
        }

        [XmlElementAttribute("MediaBrowser.SelectedItemAppearance")]
        public TextAppearanceProperty SelectedItemAppearance {
            get;
            set;
        }

        /// <summary>
        /// Grid and list layouts are two independent MediaItemLayout wrappers. Either may be null
        /// when its element is absent, and nothing here copies one into the other.
        /// </summary>
        [XmlElementAttribute("MediaBrowser.GridLayout")]
        public MediaItemLayoutProperty GridLayout {
            get;
            set;
        }

        [XmlElementAttribute("MediaBrowser.ListLayout")]
        public MediaItemLayoutProperty ListLayout {
            get;
            set;
        }
    }

    /// <summary>
    /// Switches such as AutoPlay, IsLooping and IsMuted are kept as text. Any string is accepted on
    /// read and returned unchanged on write; nothing here checks that it is a valid boolean.
    /// </summary>
    public class MediaElement : BaseControl1
    {

        [XmlAttributeAttribute()]
        public string PlaybackStateChanged {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string AutoPlay {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string AreTransportControlsEnabled {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string CommandVariable {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string IsLooping {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string IsMuted {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string TransportStateVariable {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string SourceVariable {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string Source {
            get;
            set;
        }

        [XmlElementAttribute("MediaElement.Visibility")]
        public override VisibilityProperty Visibility {
            get;
            set;
        }

        /// <summary>
        /// The initializer runs when the serializer constructs the object, so a document without
        /// this attribute still yields "True". Because the value is a non-null string, it is
        /// written back out even when it was never in the source file.
        /// </summary>
        [XmlAttributeAttribute()]
        public string UseVideoToolbox {
            get;
            set;
        } = "True";
    }

    /// <summary>
    /// Used as a MediaBrowser.Images entry, where its element name comes from the class name. Both
    /// attributes are free text.
    /// </summary>
    public class MediaObjectImage
    {

        [XmlAttributeAttribute()]
        public string Class {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string ImageName {
            get;
            set;
        }
    }

    /// <summary>
    /// The double attributes are converted with XmlConvert, so they use invariant formatting. A
    /// non-numeric value makes deserialization fail, and an absent one reads as 0. Alignments and
    /// margins are kept as unparsed text.
    /// </summary>
    public class MediaItemLayout
    {

        [XmlAttributeAttribute()]
        public double HorizontalSpacing {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public double VerticalSpacing {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string ItemAlignment {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string TitleAlignment {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string ImageAlignment {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public double ItemHeight {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string ImageMargin {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string TitleMargin {
            get;
            set;
        }

        /// <summary>
        /// Unlike the other sizes, this one defaults to NaN, so an absent attribute can be told
        /// apart from an explicit 0. When written, NaN comes out as the literal text NaN.
        /// </summary>
        [XmlAttributeAttribute()]
        public double ItemWidth {
            get;
            set;
        } = double.NaN;
    }

    public class MjpegView : BaseControl1
    {

        [XmlAttributeAttribute()]
        public string SourceVariable {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string Source {
            get;
            set;
        }

        [XmlElementAttribute("MjpegView.Visibility")]
        public override VisibilityProperty Visibility {
            get;
            set;
        }
    }

    /// <summary>
    /// Reached through OnOffStatesProperty. The three string attributes are stored verbatim.
    /// DefaultState is matched by enum member name and reads as the zero value when absent.
    /// </summary>
    public class OnOffStates
    {

        [XmlAttributeAttribute()]
        public string StateVariable {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string OnState {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string OffState {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public OnOffStatesDefault DefaultState {
            get;
            set;
        }
    }

    public class PageBrowser : BaseControl1
    {

        [XmlElementAttribute("PageBrowser.Visibility")]
        public override VisibilityProperty Visibility {
            get;
            set;
        }

        [XmlElementAttribute("PageBrowser.Appearance")]
        public PageBrowserAppearanceProperty Appearance {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string Page {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string Device {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string PageVariable {
            get;
            set;
        }

        /// <summary>
        /// Each entry pairs a Value with a Page. Entries are serialized as PageSelectorItem
        /// elements inside PageBrowser.PageSelector and kept in document order. Because this is a
        /// plain list, duplicate Values are kept rather than merged.
        /// </summary>
        [XmlArrayAttribute("PageBrowser.PageSelector")]
        public List<PageSelectorItem> PageSelector {
            get;
            set;
        }
    }

    /// <summary>
    /// Reached through PageBrowserAppearanceProperty. Background adds one more wrapper level, a
    /// ThemeColorProperty around a ThemeColor.
    /// </summary>
    public class PageBrowserAppearance
    {

        [XmlElementAttribute("PageBrowserAppearance.Background")]
        public ThemeColorProperty Background {
            get;
            set;
        }
    }

    public class PageSelectorItem
    {

        [XmlAttributeAttribute()]
        public string Value {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string Page {
            get;
            set;
        }
    }

    public class RadioButton : BaseControl1
    {

        [XmlElementAttribute("RadioButton.Text")]
        public TextSourceProperty Text {
            get;
            set;
        }

        [XmlElementAttribute("RadioButton.Visibility")]
        public override VisibilityProperty Visibility {
            get;
            set;
        }

        [XmlElementAttribute("RadioButton.Appearance")]
        public TextAppearanceProperty Appearance {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string GroupName {
            get;
            set;
        }

        /// <summary>
        /// CheckedValue and CheckedVariable are plain strings. Nothing in this class compares them
        /// or links buttons that share a GroupName.
        /// </summary>
        [XmlAttributeAttribute()]
        public string CheckedValue {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string CheckedVariable {
            get;
            set;
        }
    }
}
