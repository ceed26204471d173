/*
 * Slider subclass that raises plain events around thumb interaction and carries two extra
 * dependency properties. PointerPressed fires when a thumb drag starts. PointerCaptureLost fires
 * when a drag completes and also on every preview left-button press, in each case after the base
 * handling has run. The static constructor points the default style key at this type, so a style
 * keyed to CustomSlider supplies the look.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace AlveMex.Controls.WPF
{
    public class CustomSlider : Slider
    {
        #region Events

        #region PointerPressed

        /// <summary>
        /// Raised from OnThumbDragStarted once the base slider has handled the drag start.
        /// </summary>
        public event EventHandler PointerPressed;

        protected virtual void OnPointerPressed(EventArgs e)
        {
            var handler = PointerPressed;
            if (handler != null)
                handler(this, e);
        }

        #endregion PointerPressed

        #region PointerCaptureLost

        /// <summary>
        /// Raised both when a thumb drag completes and on each preview left-button press on the
        /// slider.
        /// </summary>
        public event EventHandler PointerCaptureLost;

        protected virtual void OnPointerCaptureLost(EventArgs e)
        {
            var handler = PointerCaptureLost;
            if (handler != null)
                handler(this, e);
        }

        #endregion PointerCaptureLost

        #endregion Events

        #region constructor

        static CustomSlider()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomSlider),
                new FrameworkPropertyMetadata(typeof(CustomSlider)));
        }

        #endregion constructor

        #region DependencyProperty

        #region CustomThumb

        public object CustomThumb
        {
            get => GetValue(CustomThumbProperty);
            set => SetValue(CustomThumbProperty, value);
        }

        /// <summary>
        /// Untyped value that nothing in this class reads; it is null by default.
        /// </summary>
        public static readonly DependencyProperty CustomThumbProperty =
            DependencyProperty.Register(
                nameof(CustomThumb),
                typeof(object),
                typeof(CustomSlider),
                new PropertyMetadata(null));

        #endregion CustomThumb

        #endregion DependencyProperty

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // The base handling runs first, so the event fires after the slider has processed the
            // press.
            base.OnPreviewMouseLeftButtonDown(e);
            OnPointerCaptureLost(EventArgs.Empty);
        }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);
            OnPointerCaptureLost(EventArgs.Empty);
        }

        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            base.OnThumbDragStarted(e);
            OnPointerPressed(EventArgs.Empty);
        }


        /// <summary>
        /// NaN by default, the value WPF uses for an unset size such as Width.
        /// </summary>
        public static readonly DependencyProperty ThumbSizeProperty =
            DependencyProperty.Register(
                nameof(ThumbSize),
                typeof(double),
                typeof(CustomSlider),
                new PropertyMetadata(Double.NaN));

        /// <summary>
        /// Размер ползунка.
        /// </summary>
        public double ThumbSize
        {
            get => (double)GetValue(ThumbSizeProperty);
            set => SetValue(ThumbSizeProperty, value);
        }
    }
}
