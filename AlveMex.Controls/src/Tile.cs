/*
 * Describes a PageBase-derived tile that stretches to fill its slot, with a column span defaulting
 * to 1, an OpenDetailsOnClick flag that is on by default, and its own trigger collection.
 */
using System.Windows;

namespace AlveMex.Controls
{
    public class Tile : PageBase
    {
        /// <summary>
        /// ColumnSpan has no coerce or validate callback, so zero or negative values are stored as
        /// given.
        /// </summary>
        public static readonly DependencyProperty ColumnSpanProperty =
            DependencyProperty.Register("ColumnSpan", typeof(int), typeof(Tile), new PropertyMetadata(1));

        public int ColumnSpan
        {
            get { return (int)GetValue(ColumnSpanProperty); }
            set { SetValue(ColumnSpanProperty, value); }
        }

        public static readonly DependencyProperty OpenDetailsOnClickProperty =
            DependencyProperty.Register("OpenDetailsOnClick", typeof(bool), typeof(Tile), new PropertyMetadata(true));

        public bool OpenDetailsOnClick
        {
            get { return (bool)GetValue(OpenDetailsOnClickProperty); }
            set { SetValue(OpenDetailsOnClickProperty, value); }
        }

        public TriggersCollection Triggers { get; set; } = new();

        public Tile()
        {
            VerticalAlignment = VerticalAlignment.Stretch;
            HorizontalAlignment = HorizontalAlignment.Stretch;
        }
    }
}
