/*
 * Extends the WPF WrapPanel with a per-instance trigger collection, panel-owned IsEnabled,
 * IsVisible and IsHitTestVisible flags defaulting to true, and an integer Rotation that a static
 * callback applies as a LayoutTransform.
 */
using AlveMex.Controls.WPF;
using W = System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace AlveMex.Controls
{
    public class WrapPanel: System.Windows.Controls.WrapPanel
    {
        public TriggersCollection Triggers { get; set; } = new();

        /// <summary>
        /// These fields reuse the inherited names, so the wrapper properties below read and write
        /// these panel-owned properties rather than the UIElement ones.
        /// </summary>
        public static readonly W.DependencyProperty IsEnabledProperty =
           W.DependencyProperty.Register("IsEnabled", typeof(bool), typeof(WrapPanel), new W.PropertyMetadata(true));

        public static readonly W.DependencyProperty IsVisibleProperty =
            W.DependencyProperty.Register("IsVisible", typeof(bool), typeof(WrapPanel), new W.PropertyMetadata(true));

        public static readonly W.DependencyProperty IsHitTestVisibleProperty =
            W.DependencyProperty.Register("IsHitTestVisible", typeof(bool), typeof(WrapPanel), new W.PropertyMetadata(true));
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
        /// Starts at 0; because the callback runs only on a change, the panel has no transform
        /// until a different angle is set.
        /// </summary>
        public static readonly W.DependencyProperty RotationProperty =
          W.DependencyProperty.Register("Rotation", typeof(int), typeof(WrapPanel), new W.PropertyMetadata(0, OnRotationChanged));

        public int Rotation
        {
            get => (int)GetValue(RotationProperty);
            set => SetValue(RotationProperty, value);
        }

        private static void OnRotationChanged(W.DependencyObject obj, W.DependencyPropertyChangedEventArgs e)
        {
            if (obj is not W.FrameworkElement element) return;

            int angle = (int)e.NewValue;

            // Angles where angle % 360 is 0, such as 360 or -360, clear the transform; others,
            // e.g. 180, rotate the whole panel with its children, and layout measures it by the
            // rotated bounds.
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
