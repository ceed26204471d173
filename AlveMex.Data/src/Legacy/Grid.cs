/*
 * Grid container. Its children sit in an untyped list written directly inside the Grid element,
 * while its column and row definitions sit in wrapped lists. Children place themselves through the
 * Grid.Row, Grid.Column and span attributes from BaseControl1, and nothing here checks that those
 * indexes fall within the definitions. Visibility and the background use Grid.X property elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class Grid : BaseControl1
    {
        /// <summary>
        /// Same allowed child types as Canvas. Each entry maps a type to an element of the same
        /// name in the control namespace, and maps it back when reading. An unlisted type can't be
        /// written, and an unlisted element is skipped. Keep this list in step with the one in
        /// Canvas, or a new control will load in one container but not the other.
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
        /// Names the inherited Visibility for this control.
        /// </summary>
        [XmlElement("Grid.Visibility")]
        public override VisibilityProperty Visibility { get; set; }
        [XmlElement("Grid.Appearance")]
        public GridAppearanceProperty Appearance { get; set; }
        /// <summary>
        /// The definitions sit inside a Grid.ColumnDefinitions wrapper. Each is a ColumnDefinition
        /// element in the WPF presentation namespace rather than the control namespace, matching
        /// standard XAML grid markup.
        /// </summary>
        [XmlArray("Grid.ColumnDefinitions")]
        [XmlArrayItem(typeof(ColumnDefinition), Namespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation")]
        public List<ColumnDefinition> ColumnDefinitions { get; set; }
        /// <summary>
        /// Rows use the same wrapping. When this list is null, no Grid.RowDefinitions element is
        /// written.
        /// </summary>
        [XmlArray("Grid.RowDefinitions")]
        [XmlArrayItem(typeof(RowDefinition), Namespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation")]
        public List<RowDefinition> RowDefinitions { get; set; }
    }
}
