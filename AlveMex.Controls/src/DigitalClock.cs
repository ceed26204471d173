using System.ComponentModel;
using System.Windows;

namespace AlveMex.Controls
{
    /// <summary>
    /// Clock of a page (Data.DigitalClock). Format is the .NET date/time format string it shows.
    /// </summary>
    public class DigitalClock : SimpleControl
    {
        public static readonly DependencyProperty FormatProperty =
            DependencyProperty.Register("Format", typeof(string), typeof(DigitalClock));

        [Category("Common")]
        public string Format
        {
            get => (string)GetValue(FormatProperty);
            set => SetValue(FormatProperty, value);
        }
    }
}
