using System.ComponentModel;
using System.Windows;

namespace AlveMex.Controls
{
    /// <summary>
    /// Grid of selectable items of a page (Data.GridView). ItemsSource is kept as text (a
    /// binding); the designer gives a new one items of 60 x 30.
    /// </summary>
    public class GridView : SimpleControl
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(string), typeof(GridView));

        [Category("Common")]
        public string ItemsSource
        {
            get => (string)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static readonly DependencyProperty ItemHeightProperty =
            DependencyProperty.Register("ItemHeight", typeof(double), typeof(GridView), new PropertyMetadata(double.NaN));

        [Category("Layout")]
        public double ItemHeight
        {
            get => (double)GetValue(ItemHeightProperty);
            set => SetValue(ItemHeightProperty, value);
        }

        public static readonly DependencyProperty ItemWidthProperty =
            DependencyProperty.Register("ItemWidth", typeof(double), typeof(GridView), new PropertyMetadata(double.NaN));

        [Category("Layout")]
        public double ItemWidth
        {
            get => (double)GetValue(ItemWidthProperty);
            set => SetValue(ItemWidthProperty, value);
        }
    }
}
