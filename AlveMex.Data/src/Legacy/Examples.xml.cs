/*
 * Plain data classes that XmlSerializer maps to and from the elements and attributes of a
 * XAML-style page file; none of them has any logic of its own. Controls derive from BaseControl1
 * and override Visibility only to give it a per-control property-element name such as
 * Slider.Visibility. Their Appearance properties lead to small appearance classes whose colors are
 * ThemeColorProperty elements. Text, variables and triggers are kept as plain string attributes.
 * Every class relies on its implicit public parameterless constructor, which XmlSerializer needs
 * in order to create it while reading.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace AlveMex.Data.Legacy
{
    /// <summary>
    /// One grid row entry with two optional string attributes; a null value is left out of the
    /// written file.
    /// </summary>
    public class RowDefinition
    {

        /// <summary>
        /// Written in the x: namespace, so it appears as x:Name.
        /// </summary>
        [XmlAttributeAttribute(Namespace="http://schemas.microsoft.com/winfx/2006/xaml")]
        public string Name {
            get;
            set;
        }

        /// <summary>
        /// A string, so the text is copied as it stands with no numeric parsing and no check on its
        /// format.
        /// </summary>
        [XmlAttributeAttribute()]
        public string Height {
            get;
            set;
        }
    }

    /// <summary>
    /// A shape control whose element names are all prefixed with Rectangle.
    /// </summary>
    public class Rectangle : BaseControl1
    {

        /// <summary>
        /// The override keeps the base member but replaces its element name, so a rectangle reads
        /// and writes Rectangle.Visibility; renaming this string breaks files that already exist.
        /// </summary>
        [XmlElementAttribute("Rectangle.Visibility")]
        public override VisibilityProperty Visibility {
            get;
            set;
        }

        /// <summary>
        /// The element is absent when this is null and is written when it is set.
        /// </summary>
        [XmlElementAttribute("Rectangle.Appearance")]
        public ShapeAppearanceProperty Appearance {
            get;
            set;
        }
    }

    /// <summary>
    /// Holds fill, stroke and stroke width for Rectangle.Appearance through
    /// ShapeAppearanceProperty.
    /// </summary>
    public class ShapeAppearance
    {

        [XmlElementAttribute("ShapeAppearance.Fill")]
        public ThemeColorProperty Fill {
            get;
            set;
        }

        /// <summary>
        /// Fill and Stroke are separate optional child elements, so either one can be present
        /// without the other.
        /// </summary>
        [XmlElementAttribute("ShapeAppearance.Stroke")]
        public ThemeColorProperty Stroke {
            get;
            set;
        }

        /// <summary>
        /// Left out, this reads as 0.
        /// </summary>
        [XmlAttributeAttribute()]
        public double StrokeThickness {
            get;
            set;
        }
    }

    /// <summary>
    /// Each numeric setting can be given either as a literal attribute or as the name of a variable
    /// in the matching *Variable string attribute.
    /// </summary>
    public class Slider : BaseControl1
    {

        [XmlElementAttribute("Slider.Appearance")]
        public SliderAppearanceProperty Appearance {
            get;
            set;
        }

        /// <summary>
        /// With no DefaultValue, the value is always written, and a missing attribute reads as 0; a
        /// file with neither Minimum nor Maximum loads with both set to 0.
        /// </summary>
        [XmlAttributeAttribute()]
        public double Minimum {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public double Maximum {
            get;
            set;
        }

        /// <summary>
        /// An int attribute: text that is not a whole number throws while reading.
        /// </summary>
        [XmlAttributeAttribute()]
        public int DecimalPlaces {
            get;
            set;
        }

        /// <summary>
        /// String attributes such as this one stay null when absent, and null values are not
        /// written.
        /// </summary>
        [XmlAttributeAttribute()]
        public string ValueVariable {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string MinimumVariable {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string MaximumVariable {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string DecimalPlacesVariable {
            get;
            set;
        }

        /// <summary>
        /// The same renaming pattern as Rectangle: the override only supplies the Slider.Visibility
        /// element name.
        /// </summary>
        [XmlElementAttribute("Slider.Visibility")]
        public override VisibilityProperty Visibility {
            get;
            set;
        }

        /// <summary>
        /// Stored as raw text; the format string is not checked here.
        /// </summary>
        [XmlAttributeAttribute()]
        public string Format {
            get;
            set;
        }

        /// <summary>
        /// Starts as Horizontal, so a slider file without this attribute loads horizontal. With no
        /// DefaultValue attribute it is always written.
        /// </summary>
        [XmlAttributeAttribute()]
        public Orientation Orientation {
            get;
            set;
        } = Orientation.Horizontal;
    }

    /// <summary>
    /// Separates thumb and color settings from the value settings on Slider.
    /// </summary>
    public class SliderAppearance
    {

        [XmlElementAttribute("SliderAppearance.Foreground")]
        public ThemeColorProperty Foreground {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string ThumbImage {
            get;
            set;
        }

        /// <summary>
        /// A double with no DefaultValue, so it is always written and reads as 0 when missing.
        /// </summary>
        [XmlAttributeAttribute()]
        public double ThumbHeight {
            get;
            set;
        }
    }

    /// <summary>
    /// A layout container whose children are all kept in Items.
    /// </summary>
    public class StackPanel : BaseControl1
    {

        /// <summary>
        /// Children of every listed type share one list in document order, so mixed child types
        /// keep their order on write. This list must match PageControl.Content.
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
        public List<object> Items {
            // A List<object> is still limited to the types listed above; adding any other object
            // makes serialization fail.
            get;
            set;
        }

        /// <summary>
        /// The property elements come after child controls in the class, but XmlSerializer matches
        /// elements by name, so their order in the file does not matter on read.
        /// </summary>
        [XmlElementAttribute("StackPanel.Visibility")]
        public override VisibilityProperty Visibility {
            get;
            set;
        }

        [XmlElementAttribute("StackPanel.Appearance")]
        public StackPanelAppearanceProperty Appearance {
            get;
            set;
        }

        /// <summary>
        /// No starting value, unlike Slider, so when the attribute is missing the first member of
        /// Orientation is used.
        /// </summary>
        [XmlAttributeAttribute()]
        public Orientation Orientation {
            get;
            set;
        }
    }

    /// <summary>
    /// It has only a background color, read from StackPanelAppearance.Background.
    /// </summary>
    public class StackPanelAppearance
    {

        [XmlElementAttribute("StackPanelAppearance.Background")]
        public ThemeColorProperty Background {
            get;
            set;
        }
    }

    /// <summary>
    /// The overrides only rename the base elements to TextAppearance.* names, so the file holds the
    /// right property-element names.
    /// </summary>
    public class TextAppearance : AppearanceBase
    {

        [XmlElementAttribute("TextAppearance.Background")]
        public override ThemeColorProperty Background {
            get;
            set;
        }

        [XmlElementAttribute("TextAppearance.Foreground")]
        public override ThemeColorProperty Foreground {
            get;
            set;
        }

        /// <summary>
        /// Only Border is renamed like the other two; what the base type holds beyond these three
        /// is not defined here.
        /// </summary>
        [XmlElementAttribute("TextAppearance.Border")]
        public override ThemeColorProperty Border {
            get;
            set;
        }
    }

    /// <summary>
    /// One argument in a TextSource.TextArguments list, given only as a variable name.
    /// </summary>
    public class TextArgument
    {

        [XmlAttributeAttribute()]
        public string Variable {
            get;
            set;
        }
    }

    /// <summary>
    /// A text entry control; the text is linked to a variable by name rather than stored.
    /// </summary>
    public class TextBox : BaseControl1
    {

        /// <summary>
        /// Kept as free text, so any value passes through unchecked.
        /// </summary>
        [XmlAttributeAttribute()]
        public string Keyboard {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string TextVariable {
            get;
            set;
        }

        [XmlElementAttribute("TextBox.Visibility")]
        public override VisibilityProperty Visibility {
            get;
            set;
        }
    }

    /// <summary>
    /// A Value and Text pair; both are optional strings and may be null.
    /// </summary>
    public class TextSelectorItem
    {

        [XmlAttributeAttribute()]
        public string Value {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string Text {
            get;
            set;
        }
    }

    /// <summary>
    /// A text that is either given literally or through a variable, optionally with selector
    /// entries and arguments.
    /// </summary>
    public class TextSource
    {

        /// <summary>
        /// Text and TextVariable are independent; both may be set, and nothing here chooses between
        /// them.
        /// </summary>
        [XmlAttributeAttribute()]
        public string Text {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string TextVariable {
            get;
            set;
        }

        /// <summary>
        /// Entries are presumably matched on Value to choose Text; the list is wrapped in one
        /// TextSource.TextSelector element.
        /// </summary>
        [XmlArrayAttribute("TextSource.TextSelector")]
        public List<TextSelectorItem> TextSelector {
            get;
            set;
        }

        /// <summary>
        /// Without XmlArrayItem, each child of the wrapper is named after its type, TextArgument;
        /// if the wrapper is missing, the list stays null.
        /// </summary>
        [XmlArrayAttribute("TextSource.TextArguments")]
        public List<TextArgument> TextArguments {
            get;
            set;
        }
    }

    /// <summary>
    /// A color given as a theme entry, a custom string or a variable name, together with an
    /// opacity.
    /// </summary>
    public class ThemeColor
    {

        /// <summary>
        /// Enum attribute, so the text must be a ThemeColorType member name.
        /// </summary>
        [XmlAttributeAttribute()]
        public ThemeColorType Theme {
            get;
            set;
        }

        /// <summary>
        /// Stored as raw text; it is not parsed into a color here.
        /// </summary>
        [XmlAttributeAttribute()]
        public string Custom {
            get;
            set;
        }

        /// <summary>
        /// A null value is left out of the written file.
        /// </summary>
        [XmlAttributeAttribute()]
        public string ColorVariable {
            get;
            set;
        }

        /// <summary>
        /// DefaultValue(1d) and the starting value of 1 must stay equal: an opacity of exactly 1 is
        /// left out when writing, and a missing attribute must read back as 1 rather than 0.
        /// </summary>
        [XmlAttributeAttribute()]
        [DefaultValue(1d)]
        public double Opacity {
            get;
            set;
        } = 1;
    }

    /// <summary>
    /// An on/off control with appearance, visibility and state elements, each named with the
    /// ToggleSwitch. prefix.
    /// </summary>
    public class ToggleSwitch : BaseControl1
    {

        [XmlElementAttribute("ToggleSwitch.Appearance")]
        public ToggleSwitchAppearanceProperty Appearance {
            get;
            set;
        }

        [XmlElementAttribute("ToggleSwitch.Visibility")]
        public override VisibilityProperty Visibility {
            get;
            set;
        }

        /// <summary>
        /// The element is left out when this is null, so a switch file may have no states.
        /// </summary>
        [XmlElementAttribute("ToggleSwitch.States")]
        public OnOffStatesProperty States {
            get;
            set;
        }
    }

    /// <summary>
    /// It has only a foreground color.
    /// </summary>
    public class ToggleSwitchAppearance
    {

        [XmlElementAttribute("ToggleSwitchAppearance.Foreground")]
        public ThemeColorProperty Foreground {
            get;
            set;
        }
    }

    /// <summary>
    /// Both parts are raw strings; comparing TriggerValue with the variable's value is not done
    /// here.
    /// </summary>
    public class Trigger
    {

        [XmlAttributeAttribute()]
        public string TriggerValue {
            get;
            set;
        }

        [XmlAttributeAttribute()]
        public string TriggerVariable {
            get;
            set;
        }
    }

    /// <summary>
    /// It refers to one variable by name, held in one string attribute.
    /// </summary>
    public class Variable
    {

        /// <summary>
        /// A missing attribute leaves this null, and null is not written back.
        /// </summary>
        [XmlAttributeAttribute()]
        public string VariableName {
            get;
            set;
        }
    }
}
