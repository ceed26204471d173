/*
 * Legacy XML shape for a wrapping panel made of a mixed list of child controls, a visibility
 * element, an appearance element and layout attributes, all mapped by XmlSerializer attributes.
 * Child elements are matched to classes only within the namespace held in Namespaces.AlveMexXaml,
 * so a child element carrying any other XML namespace is not matched to a class. Scalar settings
 * are XML attributes whose initial values stand in for attributes the document leaves out.
 */
namespace AlveMex.Data.Legacy
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// Inherits from BaseControl1 and overrides its Visibility, which lets this class give the
    /// visibility element its own name.
    /// </summary>
    public class WrapPanel : BaseControl1
    {
        /// <summary>
        /// Each entry maps a child element named after its type, in the AlveMexXaml namespace,
        /// to that class. Elements not listed are skipped on load. Serializing an item whose type
        /// is not listed throws. Listing WrapPanel itself allows panels to nest to any depth.
        /// </summary>
        [XmlElement(Type = typeof(Button), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(Canvas), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(Grid), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(StackPanel), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(WrapPanel), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(ComboBox), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(GridView), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(ImageButton), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(Image), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(Label), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(HyperlinkButton), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(DigitalClock), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(Rectangle), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(Ellipse), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(Slider), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(ToggleSwitch), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(TextBox), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(WebVideo), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(WebImage), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(WebBrowser), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(PageBrowser), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(MediaBrowser), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(MediaElement), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(MjpegView), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(DeviceBrowser), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(ColorWheel), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(ColorPicker), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(ColorTemperaturePicker), Namespace = Namespaces.AlveMexXaml)]
        [XmlElement(Type = typeof(RadioButton), Namespace = Namespaces.AlveMexXaml)]
        public List<object> Items { get; set; }

        /// <summary>
        /// Written as a child element named WrapPanel.Visibility, the dotted property-element form
        /// used throughout these legacy classes.
        /// </summary>
        [XmlElement("WrapPanel.Visibility")]
        public override VisibilityProperty Visibility { get; set; }

        /// <summary>
        /// Stays null unless the document contains a WrapPanel.Appearance element, because no
        /// initializer creates one.
        /// </summary>
        [XmlElement("WrapPanel.Appearance")]
        public WrapPanelAppearanceProperty Appearance { get; set; }

        /// <summary>
        /// Defaults to Horizontal, which stays in place when the attribute is missing on load, and
        /// as a value type it is always written.
        /// </summary>
        [XmlAttribute]
        public Orientation Orientation { get; set; } = Orientation.Horizontal;

        /// <summary>
        /// The NaN default survives a missing attribute, and XmlSerializer writes and reads it as
        /// the text NaN, so a saved unset width round-trips unchanged.
        /// </summary>
        [XmlAttribute]
        public double ItemWidth { get; set; } = double.NaN;

        /// <summary>
        /// Handles NaN the same way as ItemWidth, so an unset height is saved and reloaded as NaN.
        /// </summary>
        [XmlAttribute]
        public double ItemHeight { get; set; } = double.NaN;
    }

    /// <summary>
    /// Holds the panel background as a ThemeColorProperty child element with a dotted name.
    /// </summary>
    public class WrapPanelAppearance
    {
        [XmlElement("WrapPanelAppearance.Background")]
        public ThemeColorProperty Background { get; set; }
    }
}
