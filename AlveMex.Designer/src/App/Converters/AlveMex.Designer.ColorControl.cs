/*
 * Defines a control whose own state is a single Color dependency property, so a color can be bound
 * or styled; its look comes from a default style keyed to the ColorControl type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace App.Converters {
    public class ColorControl : Control {
        public static readonly DependencyProperty ColorProperty;

        static ColorControl() {
            ColorProperty = DependencyProperty.Register(StringTable.qt(1892159714), typeof(Color), typeof(ColorControl));
            // Overriding the default style key makes WPF look for a style keyed to ColorControl
            // instead of reusing the base Control style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorControl), new FrameworkPropertyMetadata(typeof(ColorControl)));
        }

        public ColorControl() {
        }

        public Color Color {
            get {
                return (Color)this.GetValue(ColorProperty);
            }
            set {
                this.SetValue(ColorProperty, value);
            }
        }
    }
}
