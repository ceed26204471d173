/*
 * Defines a horizontal slider on top of CustomSlider whose settings are dependency properties for
 * markup and bindings. The constructor ties the style to the CustomSlider resource and binds the
 * inherited CustomThumb to this control's own Thumb, so a value set on Thumb flows into
 * CustomThumb. Inherited appearance members are redeclared only to hide them from property
 * browsers. Value, Minimum, Maximum and Format are held as strings, and Rotation drives a layout
 * rotation through a static change callback.
 */
using AlveMex.Controls.WPF;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace AlveMex.Controls
{
    public class Slider : CustomSlider
    {
        public Slider()
        {
            // Looks up the style keyed by CustomSlider as a dynamic resource, so this subclass
            // uses the base type's implicit style and follows it if that resource is replaced at
            // runtime.
            this.SetResourceReference(StyleProperty, typeof(CustomSlider));
            Orientation = System.Windows.Controls.Orientation.Horizontal;

            // Clicking the track moves the thumb straight to the click point instead of stepping
            // toward it.
            IsMoveToPointEnabled = true;
            // Binds the inherited CustomThumb property to this control's own Thumb property.
            // Source = this makes the path resolve against the control itself rather than its
            // DataContext.
            SetBinding(CustomThumbProperty, new Binding("Thumb")
            {
                Source = this
            });
        }

        /// <summary>
        /// Each new wrapper below reads and writes the same dependency property as the inherited
        /// member, so values behave as before; Browsable(false) only hides the member from designer
        /// property grids.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public new Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        [System.ComponentModel.Browsable(false)]
        public new Thickness BorderThickness
        {
            get { return (Thickness)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        [System.ComponentModel.Browsable(false)]
        public new double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        [System.ComponentModel.Browsable(false)]
        public new FontFamily FontFamily
        {
            get { return (FontFamily)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        [System.ComponentModel.Browsable(false)]
        public new FontWeight FontWeight
        {
            get { return (FontWeight)GetValue(FontWeightProperty); }
            set { SetValue(FontWeightProperty, value); }
        }

        [System.ComponentModel.Browsable(false)]
        public new FontStyle FontStyle
        {
            get { return (FontStyle)GetValue(FontStyleProperty); }
            set { SetValue(FontStyleProperty, value); }
        }

        [System.ComponentModel.Browsable(false)]
        public new HorizontalAlignment HorizontalContentAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); }
            set { SetValue(HorizontalContentAlignmentProperty, value); }
        }

        /// <summary>
        /// Interval forwards to the base CLR property rather than to a dependency property, and is
        /// hidden from property grids the same way.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public new int Interval
        {
            get { return base.Interval; }
            set { base.Interval = value; }
        }

        [System.ComponentModel.Browsable(false)]
        public new Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        [System.ComponentModel.Browsable(false)]
        public new VerticalAlignment VerticalContentAlignment
        {
            get { return (VerticalAlignment)GetValue(VerticalContentAlignmentProperty); }
            set { SetValue(VerticalContentAlignmentProperty, value); }
        }

        /// <summary>
        /// The initializer gives each slider its own trigger collection; the setter lets markup or
        /// code replace it entirely.
        /// </summary>
        public TriggersCollection Triggers { get; set; } = new();

        /// <summary>
        /// Thumb has no default, so it is null until set, and that null is what the constructor's
        /// binding first hands to CustomThumb.
        /// </summary>
        public static readonly DependencyProperty ThumbProperty =
            DependencyProperty.Register("Thumb", typeof(string), typeof(Slider));

        /// <summary>
        /// These are new properties registered on Slider with default true. Because the static
        /// fields reuse the inherited names, the IsEnabled, IsVisible and IsHitTestVisible wrappers
        /// in this class resolve to these fields, not to the UIElement ones.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Slider), new PropertyMetadata(true));

        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register("IsVisible", typeof(bool), typeof(Slider), new PropertyMetadata(true));

        public static readonly DependencyProperty IsHitTestVisibleProperty =
            DependencyProperty.Register("IsHitTestVisible", typeof(bool), typeof(Slider), new PropertyMetadata(true));

        /// <summary>
        /// Value, Minimum and Maximum are strings, not numbers; Value starts as null while Minimum
        /// and Maximum default to "0" and "100".
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(Slider));

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(string), typeof(Slider), new PropertyMetadata("0"));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(string), typeof(Slider), new PropertyMetadata("100"));

        /// <summary>
        /// Format has no default and stays null until set.
        /// </summary>
        public static readonly DependencyProperty FormatProperty =
            DependencyProperty.Register("Format", typeof(string), typeof(Slider));

        public string Thumb
        {
            get => (string)GetValue(ThumbProperty);
            set => SetValue(ThumbProperty, value);
        }

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        public bool IsHitTestVisible
        {
            get => (bool)GetValue(IsHitTestVisibleProperty);
            set => SetValue(IsHitTestVisibleProperty, value);
        }

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public string Minimum
        {
            get => (string)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public string Maximum
        {
            get => (string)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public string Format
        {
            get => (string)GetValue(FormatProperty);
            set => SetValue(FormatProperty, value);
        }
        /// <summary>
        /// Defaults to 0, and OnRotationChanged runs only when the value changes, so a slider whose
        /// Rotation is never set gets no transform.
        /// </summary>
        public static readonly DependencyProperty RotationProperty =
            DependencyProperty.Register("Rotation", typeof(int), typeof(Slider), new PropertyMetadata(0, OnRotationChanged));

        public int Rotation
        {
            get => (int)GetValue(RotationProperty);
            set => SetValue(RotationProperty, value);
        }

        /// <summary>
        /// Static and shared by every Slider; objects that are not FrameworkElements are ignored.
        /// It sets LayoutTransform, so layout measures the rotated bounds, e.g. at 90 the slider's
        /// length is laid out vertically.
        /// </summary>
        private static void OnRotationChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is not FrameworkElement element) return;

            int angle = (int)e.NewValue;

            // C# % keeps the sign, so 360, -360 and 720 all give 0 and clear the transform; any
            // other angle, e.g. 450, gets a RotateTransform with the raw value, which draws like
            // 90.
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
