/*
 * Gives every panel-type control a list of child controls. The children are the elements sitting
 * directly inside the panel's own element, with no wrapper element around them. The serializer
 * picks each item's type from the child's element name. For example, a StackPanel holding a Label
 * and then a Button yields Items with two entries, Label first. Because Canvas, Grid, StackPanel,
 * WrapPanel and ScrollViewer are themselves in the list, panels nest to any depth, and each level
 * is read the same way.
 */
namespace AlveMex.Data
{
    using System.Xml.Serialization;
    using System.Collections.Generic;
    
    /// <summary>
    /// Panel is abstract, so on read only derived panels such as StackPanel are created. It
    /// declares no Triggers of its own, leaving the trigger wrapper to each derived type. In a
    /// derived panel, that wrapper, for example StackPanel.Triggers, sits beside the items in the
    /// same element. Its name matches no listed type, so it is never taken as an item. A null Items
    /// writes no child elements.
    /// </summary>
    public abstract class Panel : BaseControl1
    {
        /// <summary>
        /// Each child is matched by element name against the types listed and must be in the
        /// AlveMex namespace; any other child is skipped on read. Writing an item whose runtime
        /// type is not listed throws. Children keep their XML order in Items. Keep this list in
        /// step with ContentControlBase and AlveMexContentPage, or a control fits in panels but
        /// not as single content.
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
        public List<BaseControl1> Items { get; set; }
    }
}
