using System.ComponentModel;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// The base for controls with default layout behavior for canvas and grid.
    /// </summary>
    public abstract class BaseControl1 : VisualElementBase
    {
        /// <summary>
        /// Element horizontal offset.
        /// </summary>
        [DefaultValue(0.0d)]
        [XmlAttribute("Canvas.Left")]
        public double Left { get; set; }

        /// <summary>
        /// Element vertical offset.
        /// </summary>
        [DefaultValue(0.0d)]
        [XmlAttribute("Canvas.Top")]
        public double Top { get; set; }

        /// <summary>
        /// Column placement in a grid.
        /// </summary>
        [DefaultValue(0)]
        [XmlAttribute("Grid.Column")]
        public int Column { get; set; }

        /// <summary>
        /// Row placement in a grid.
        /// </summary>
        [DefaultValue(0)]
        [XmlAttribute("Grid.Row")]
	    public int Row { get; set; }

        /// <summary>
        /// Gets and sets a value that specifies the number of columns that the element spans.
        /// </summary>
        [DefaultValue(1)]
        [XmlAttribute("Grid.ColumnSpan")]
        public virtual int ColumnSpan { get; set; } = 1;

        /// <summary>
        /// Gets and sets a value that specifies the number of rows that the element spans.
        /// </summary>
        [DefaultValue(1)]
        [XmlAttribute("Grid.RowSpan")]
        public int RowSpan { get; set; } = 1;

        /// <summary>
        /// The thickness keeping elements apart.
        /// </summary>
        [XmlAttribute]
        public string Margin { get; set; }

        /// <summary>
        /// How to horizontally align the element inside a container.
        /// </summary>
        [XmlAttribute]
	    public string HorizontalAlignment { get; set; }

        /// <summary>
        /// How to vertically align the element inside a container.
        /// </summary>
        [XmlAttribute]
	    public string VerticalAlignment { get; set; }
    }
}
