using System.ComponentModel;
using System.Windows;

namespace AlveMex.Controls
{
    /// <summary>
    /// Drop-down list of a page (Data.ComboBox). ItemsSource is kept as text (a binding); the
    /// designer gives a new one an item height of 30.
    /// </summary>
    public class ComboBox : SimpleControl
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(string), typeof(ComboBox));

        [Category("Common")]
        public string ItemsSource
        {
            get => (string)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public static readonly DependencyProperty ItemHeightProperty =
            DependencyProperty.Register("ItemHeight", typeof(double), typeof(ComboBox), new PropertyMetadata(double.NaN));

        [Category("Layout")]
        public double ItemHeight
        {
            get => (double)GetValue(ItemHeightProperty);
            set => SetValue(ItemHeightProperty, value);
        }
    }
}
