using System.ComponentModel;
using System.Windows;

namespace AlveMex.Controls
{
    /// <summary>
    /// Text button of a page (Data.Button). Its caption and icon are kept as text, so a value or a
    /// binding can be entered; a new button gets "Button" and a Clicked trigger from the designer.
    /// </summary>
    public class Button : SimpleControl
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(Button));

        [Category("Common")]
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(string), typeof(Button));

        [Category("Common")]
        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
    }
}
