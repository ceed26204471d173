/*
 * Defines a templated control with two dependency properties that can be bound or styled: a string
 * Text and an Icon of any object type. Its appearance comes from a default style keyed to the
 * IconTextControl type.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Converters {
    public sealed class IconTextControl : Control {
        public static readonly DependencyProperty TextProperty;

        public static readonly DependencyProperty IconProperty;

        static IconTextControl() {
            // Metadata with a null callback gives no change handling, and the default value stays
            // the type default, which is null for both properties.
            TextProperty = DependencyProperty.Register(StringTable.qt(1892159690), typeof(string), typeof(IconTextControl), new PropertyMetadata((PropertyChangedCallback)null));
            IconProperty = DependencyProperty.Register(StringTable.qt(1892156833), typeof(object), typeof(IconTextControl), new PropertyMetadata((PropertyChangedCallback)null));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconTextControl), new FrameworkPropertyMetadata(typeof(IconTextControl)));
        }

        public IconTextControl() {
        }

        public string Text {
            get {
                return (string)this.GetValue(TextProperty);
            }
            set {
                this.SetValue(TextProperty, value);
            }
        }

        /// <summary>
        /// The Icon property is typed as object, so any value can be stored here and the template
        /// decides how to present it.
        /// </summary>
        public object Icon {
            get {
                return this.GetValue(IconProperty);
            }
            set {
                this.SetValue(IconProperty, value);
            }
        }
    }
}
