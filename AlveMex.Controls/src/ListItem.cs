using System.ComponentModel;
using System.Windows;

namespace AlveMex.Controls
{
    /// <summary>
    /// One item of a ComboBox or GridView (Data.ListItem): text and icon kept as text, and whether
    /// it is the selected one.
    /// </summary>
    public class ListItem : SimpleControl
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(ListItem));

        [Category("Common")]
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(string), typeof(ListItem));

        [Category("Common")]
        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(ListItem), new PropertyMetadata(false));

        [Category("Common")]
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }
    }
}
