/*
 * Abstract root of the legacy XAML-style control model, which XmlSerializer reads and writes.
 * Layout, position and grid placement become attributes on each control's element, using XAML
 * attached-property names such as Canvas.Left and Grid.Row. Each subclass supplies its own
 * Visibility element name.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public abstract class BaseControl1
    {
        /// <summary>
        /// Ignored here so that each subclass override can map Visibility to its own property
        /// element, such as Button.Visibility.
        /// </summary>
        [XmlIgnore]
        public abstract VisibilityProperty Visibility { get; set; }
        /// <summary>
        /// The XAML language namespace (usually prefixed x:) makes this serialize as x:Name rather
        /// than as a plain Name attribute.
        /// </summary>
        [XmlAttribute(Namespace = "http://schemas.microsoft.com/winfx/2006/xaml")]
        public string Name { get; set; }
        /// <summary>
        /// DefaultValue makes XmlSerializer leave out the attribute when the value equals it, so a
        /// control whose Width is 0 writes no Width.
        /// </summary>
        [DefaultValue(0D)]
        [XmlAttribute]
        public double Width { get; set; }
        [DefaultValue(0D)]
        [XmlAttribute]
        public double Height { get; set; }
        [DefaultValue(0D)]
        [XmlAttribute("Canvas.Left")]
        public double Left { get; set; }
        [DefaultValue(0D)]
        [XmlAttribute("Canvas.Top")]
        public double Top { get; set; }
        [DefaultValue(0D)]
        [XmlAttribute]
        public double Rotation { get; set; }
        [DefaultValue(0)]
        [XmlAttribute("Grid.Column")]
        public int Column { get; set; }
        [DefaultValue(0)]
        [XmlAttribute("Grid.Row")]
        public int Row { get; set; }
        [XmlAttribute]
        public string HorizontalAlignment { get; set; }
        [XmlAttribute]
        public string VerticalAlignment { get; set; }
        [XmlAttribute]
        public string Margin { get; set; }
        /// <summary>
        /// The initializer and DefaultValue agree at 1, so an untouched control leaves Opacity out
        /// and reading it back still gives 1. Changing only one of the two would make omitted
        /// values come back wrong.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(1D)]
        public double Opacity { get; set; } = 1D;
        [DefaultValue(1)]
        [XmlAttribute("Grid.ColumnSpan")]
        public int ColumnSpan { get; set; } = 1;
        [DefaultValue(1)]
        [XmlAttribute("Grid.RowSpan")]
        public int RowSpan { get; set; } = 1;
    }
}
