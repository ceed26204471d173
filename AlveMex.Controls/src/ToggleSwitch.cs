/*
 * Makes a ToggleButton-based switch that takes the standard ToggleButton style and hides inherited
 * appearance properties from property browsers. It adds a trigger collection, its own enabled,
 * visible and hit-test flags, and a Rotation mapped to a layout transform. The redeclared and
 * added members all read and write dependency properties, so they take part in styling and
 * binding.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using W = System.Windows;
using System.ComponentModel;

namespace AlveMex.Controls
{
    public class ToggleSwitch : ToggleButton
    {
        public ToggleSwitch()
        {
            // Uses the resource keyed by ToggleButton as a dynamic style reference, so the switch
            // takes that style and follows it if the resource is replaced.
            this.SetResourceReference(StyleProperty, typeof(ToggleButton));
        }

        /// <summary>
        /// These new wrappers keep the inherited dependency properties unchanged; Browsable(false)
        /// only removes them from designer property grids.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public new Brush Background
        {
            get => (Brush)GetValue(BackgroundProperty);
            set => SetValue(BackgroundProperty, value);
        }

        [System.ComponentModel.Browsable(false)]
        public new Thickness BorderThickness
        {
            get => (Thickness)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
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

        [System.ComponentModel.Browsable(false)]
        public new Thickness Padding
        {
            get { return (Thickness)GetValue(PaddingProperty); }
            set { SetValue(PaddingProperty, value); }
        }

        [System.ComponentModel.Browsable(false)]
        public new System.Windows.VerticalAlignment VerticalContentAlignment
        {
            get { return (System.Windows.VerticalAlignment)GetValue(VerticalContentAlignmentProperty); }
            set { SetValue(VerticalContentAlignmentProperty, value); }
        }

        /// <summary>
        /// Initialized per instance, so two switches never share a collection; the setter allows
        /// replacing it.
        /// </summary>
        public TriggersCollection Triggers { get; set; } = new();

        /// <summary>
        /// Registered on ToggleSwitch with default true; since the fields reuse the inherited
        /// names, the wrappers below use these and not the UIElement properties of the same name.
        /// </summary>
        public static readonly W.DependencyProperty IsEnabledProperty =
          W.DependencyProperty.Register("IsEnabled", typeof(bool), typeof(ToggleSwitch), new W.PropertyMetadata(true));

        public static readonly W.DependencyProperty IsVisibleProperty =
            W.DependencyProperty.Register("IsVisible", typeof(bool), typeof(ToggleSwitch), new W.PropertyMetadata(true));

        public static readonly W.DependencyProperty IsHitTestVisibleProperty =
            W.DependencyProperty.Register("IsHitTestVisible", typeof(bool), typeof(ToggleSwitch), new W.PropertyMetadata(true));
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
        /// <summary>
        /// Defaults to 0, and the change callback fires only when the value differs, so no
        /// transform is set until then.
        /// </summary>
        public static readonly DependencyProperty RotationProperty =
            DependencyProperty.Register("Rotation", typeof(int), typeof(ToggleSwitch), new PropertyMetadata(0, OnRotationChanged));

        public int Rotation
        {
            get => (int)GetValue(RotationProperty);
            set => SetValue(RotationProperty, value);
        }

        /// <summary>
        /// Static and shared by every switch; it ignores objects that are not FrameworkElements and
        /// builds a new transform on each change.
        /// </summary>
        private static void OnRotationChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is not FrameworkElement element) return;

            int angle = (int)e.NewValue;

            // An angle divisible by 360, e.g. 0 or 720, removes the transform; any other, e.g. 45,
            // sets a RotateTransform, and layout then reserves the rotated bounding box.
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
