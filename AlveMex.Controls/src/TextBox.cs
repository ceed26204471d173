/*
 * Wraps the WPF TextBox so it takes the standard TextBox style, and adds a string Keyboard, a
 * trigger collection, its own enabled, visible and hit-test flags, and a Rotation applied as a
 * layout transform. Inherited formatting and scrolling members are redeclared on the same
 * dependency properties only to hide them from property browsers. Text is redeclared without that
 * attribute, so it stays listed.
 */
using AlveMex.Controls.WPF;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace AlveMex.Controls
{
    public class TextBox : System.Windows.Controls.TextBox
    {
        public TextBox()
        {
            // Points Style at the resource keyed by the base TextBox type, so this subclass picks
            // up the standard implicit TextBox style dynamically instead of needing a style of its
            // own.
            this.SetResourceReference(StyleProperty, typeof(System.Windows.Controls.TextBox));
            SetBinding(TextProperty, new Binding("Text")
            {
                Source = this
            });
        }

        /// <summary>
        /// Like the other Browsable(false) wrappers here, this uses the inherited dependency
        /// property unchanged and only hides the member from designer property grids.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public new FontFamily FontFamily
        {
            get { return (FontFamily)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        /// <summary>
        /// Redeclared without Browsable(false), so Text stays visible in property grids while still
        /// reading and writing the inherited TextProperty.
        /// </summary>
        public new string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Keyboard is stored as a plain string with no default, so it is null until set.
        /// </summary>
        public static readonly DependencyProperty KeyboardProperty =
            DependencyProperty.Register("Keyboard", typeof(string), typeof(TextBox));

        public string Keyboard
        {
            get => (string)GetValue(KeyboardProperty);
            set => SetValue(KeyboardProperty, value);
        }

        [System.ComponentModel.Browsable(false)]
        public new Thickness BorderThickness
        {
            get { return (Thickness)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        [System.ComponentModel.Browsable(false)]
        public new FontStyle FontStyle
        {
            get { return (FontStyle)GetValue(FontStyleProperty); }
            set { SetValue(FontStyleProperty, value); }
        }

        [System.ComponentModel.Browsable(false)]
        public new FontWeight FontWeight
        {
            get { return (FontWeight)GetValue(FontWeightProperty); }
            set { SetValue(FontWeightProperty, value); }
        }

        [System.ComponentModel.Browsable(false)]
        public new HorizontalAlignment HorizontalContentAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); }
            set { SetValue(HorizontalContentAlignmentProperty, value); }
        }

        [System.ComponentModel.Browsable(false)]
        public new ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); }
            set { SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }

        [System.ComponentModel.Browsable(false)]
        public new Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        [System.ComponentModel.Browsable(false)]
        public new TextWrapping TextWrapping
        {
            get { return (TextWrapping)GetValue(TextWrappingProperty); }
            set { SetValue(TextWrappingProperty, value); }
        }

        [System.ComponentModel.Browsable(false)]
        public new TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        [System.ComponentModel.Browsable(false)]
        public new TextDecorationCollection TextDecorations
        {
            get { return (TextDecorationCollection)GetValue(TextDecorationsProperty); }
            set { SetValue(TextDecorationsProperty, value); }
        }

        [System.ComponentModel.Browsable(false)]
        public new VerticalAlignment VerticalContentAlignment
        {
            get { return (VerticalAlignment)GetValue(VerticalContentAlignmentProperty); }
            set { SetValue(VerticalContentAlignmentProperty, value); }
        }

        [System.ComponentModel.Browsable(false)]
        public new ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); }
            set { SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        /// <summary>
        /// Each TextBox gets its own collection from the initializer; the setter can replace it.
        /// </summary>
        public TriggersCollection Triggers { get; set; } = new();

        /// <summary>
        /// Declared with new because the inherited fields share these names; every wrapper below
        /// therefore reads and writes these TextBox-owned properties, default true, and not the
        /// UIElement ones.
        /// </summary>
        public static readonly new DependencyProperty IsEnabledProperty =
            DependencyProperty.Register("IsEnabled", typeof(bool), typeof(TextBox), new PropertyMetadata(true));

        public static readonly new DependencyProperty IsVisibleProperty =
            DependencyProperty.Register("IsVisible", typeof(bool), typeof(TextBox), new PropertyMetadata(true));

        public static readonly new DependencyProperty IsHitTestVisibleProperty =
            DependencyProperty.Register("IsHitTestVisible", typeof(bool), typeof(TextBox), new PropertyMetadata(true));
        public new bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        public new bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        public new bool IsHitTestVisible
        {
            get => (bool)GetValue(IsHitTestVisibleProperty);
            set => SetValue(IsHitTestVisibleProperty, value);
        }
        /// <summary>
        /// Defaults to 0, and the callback runs only when the value changes, so no transform exists
        /// until a different angle is set.
        /// </summary>
        public static readonly DependencyProperty RotationProperty =
           DependencyProperty.Register("Rotation", typeof(int), typeof(TextBox), new PropertyMetadata(0, OnRotationChanged));

        public int Rotation
        {
            get => (int)GetValue(RotationProperty);
            set => SetValue(RotationProperty, value);
        }

        /// <summary>
        /// Uses LayoutTransform, so the rotated box is measured and arranged as rotated, e.g. at 90
        /// its width is laid out vertically.
        /// </summary>
        private static void OnRotationChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is not FrameworkElement element) return;

            int angle = (int)e.NewValue;

            // C# % keeps the sign, so 360, -360 and 720 all yield 0 and clear the transform, while
            // 270 or -90 produce a RotateTransform with that exact angle.
            if (angle % 360 == 0)
            {
                element.LayoutTransform = null;
            }
            else
            {
                element.LayoutTransform = new RotateTransform
                {
                    Angle = angle,
                    CenterX = 0.5,
                    CenterY = 0.5
                };
            }
        }
    }
}
