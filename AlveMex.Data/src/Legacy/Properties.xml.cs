/*
 * Wrappers that give each property element of the legacy markup one typed child, matching the
 * Owner.Property form. The outer element name comes from the owning class; the inner element name
 * comes from the attribute here. For example, MediaBrowser.Appearance contains a TextAppearance
 * element, which lands in TextAppearanceProperty.Value. An absent inner element leaves Value null,
 * so code reading these objects must check both the wrapper and its Value.
 */
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    /// <summary>
    /// Carries two independent children instead of a single Value. Either element may be missing,
    /// which leaves that member null without affecting the other.
    /// </summary>
    public class ButtonAppearanceProperty
    {

        [XmlElementAttribute("ButtonAppearance")]
        public ButtonAppearance ButtonAppearance {
            get;
            set;
        }

        [XmlElementAttribute("TextAppearance")]
        public TextAppearance TextAppearance {
            get;
            set;
        }
    }

    public class CanvasAppearanceProperty
    {

        [XmlElementAttribute("CanvasAppearance")]
        public CanvasAppearance Value {
            get;
            set;
        }
    }

    public class DeviceBrowserAppearanceProperty
    {

        [XmlElementAttribute("DeviceBrowserAppearance")]
        public DeviceBrowserAppearance Value {
            get;
            set;
        }
    }

    public class GridAppearanceProperty
    {

        [XmlElementAttribute("GridAppearance")]
        public GridAppearance Value {
            get;
            set;
        }
    }

    public class ImageAppearanceProperty
    {

        [XmlElementAttribute("ImageAppearance")]
        public ImageAppearance Value {
            get;
            set;
        }
    }

    /// <summary>
    /// Same two-child shape as ButtonAppearanceProperty, pairing button and image appearance. The
    /// member is named ButtonAppearance, but it holds an ImageButtonAppearance element.
    /// </summary>
    public class ImageButtonAppearanceProperty
    {

        [XmlElementAttribute("ImageButtonAppearance")]
        public ImageButtonAppearance ButtonAppearance {
            get;
            set;
        }

        [XmlElementAttribute("ImageAppearance")]
        public ImageAppearance ImageAppearance {
            get;
            set;
        }
    }

    public class ImageSourceProperty
    {

        [XmlElementAttribute("ImageSource")]
        public ImageSource Value {
            get;
            set;
        }
    }

    /// <summary>
    /// An empty MediaBrowser.GridLayout element yields a wrapper with a null Value, while a missing
    /// one leaves the wrapper itself null on the owning control.
    /// </summary>
    public class MediaItemLayoutProperty
    {

        [XmlElementAttribute("MediaItemLayout")]
        public MediaItemLayout Value {
            get;
            set;
        }
    }

    public class OnOffStatesProperty
    {

        [XmlElementAttribute("OnOffStates")]
        public OnOffStates Value {
            get;
            set;
        }
    }

    public class PageBrowserAppearanceProperty
    {

        [XmlElementAttribute("PageBrowserAppearance")]
        public PageBrowserAppearance Value {
            get;
            set;
        }
    }

    public abstract class BaseProperty<T>
    {
    }

    public class ShapeAppearanceProperty
    {

        [XmlElementAttribute("ShapeAppearance")]
        public ShapeAppearance Value {
            get;
            set;
        }
    }

    public class SliderAppearanceProperty
    {

        [XmlElementAttribute("SliderAppearance")]
        public SliderAppearance Value {
            get;
            set;
        }
    }

    public class StackPanelAppearanceProperty
    {

        [XmlElementAttribute("StackPanelAppearance")]
        public StackPanelAppearance Value {
            get;
            set;
        }
    }

    /// <summary>
    /// Shared by ListItem-free controls such as RadioButton and the three MediaBrowser appearance
    /// slots. The outer element name differs per owner, but the inner element is always
    /// TextAppearance.
    /// </summary>
    public class TextAppearanceProperty
    {

        [XmlElementAttribute("TextAppearance")]
        public TextAppearance Value {
            get;
            set;
        }
    }

    public class TextSourceProperty
    {

        [XmlElementAttribute("TextSource")]
        public TextSource Value {
            get;
            set;
        }
    }

    /// <summary>
    /// Used by PageBrowserAppearance.Background, which gives the page browser three nested levels:
    /// appearance wrapper, appearance, then color wrapper around ThemeColor.
    /// </summary>
    public class ThemeColorProperty
    {

        [XmlElementAttribute("ThemeColor")]
        public ThemeColor Value {
            get;
            set;
        }
    }

    public class ToggleSwitchAppearanceProperty
    {

        [XmlElementAttribute("ToggleSwitchAppearance")]
        public ToggleSwitchAppearance Value {
            get;
            set;
        }
    }

    public class TriggerProperty
    {

        [XmlElementAttribute("Trigger")]
        public Trigger Value {
            get;
            set;
        }
    }

    public class VideoSourceProperty
    {

        [XmlElementAttribute("VideoSource")]
        public VideoSource Value {
            get;
            set;
        }
    }

    /// <summary>
    /// MediaBrowser, MediaElement, MjpegView, PageBrowser and RadioButton all reach this wrapper
    /// through their own Owner.Visibility element. In every case it contains a single Visibility
    /// child.
    /// </summary>
    public class VisibilityProperty
    {

        [XmlElementAttribute("Visibility")]
        public Visibility Value {
            get;
            set;
        }
    }

    public class WrapPanelAppearanceProperty
    {

        [XmlElementAttribute("WrapPanelAppearance")]
        public WrapPanelAppearance Value {
            get;
            set;
        }
    }
}
