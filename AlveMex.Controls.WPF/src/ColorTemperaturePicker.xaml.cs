/*
 * Lets the user pick a colour temperature between 2500 and 6500 by clicking or dragging on a
 * vertical BackgroundImage. The pointer's y maps linearly to Temperature, while its x only moves
 * the Selector sideways. Temperature is an int dependency property whose change callback sets the
 * selector's vertical position, and a resize also re-centres the selector horizontally. Mouse
 * capture keeps a drag tracking until the left button is released, and each pick sets Temperature
 * before raising ColorChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Point = System.Windows.Point;

namespace AlveMex.Controls.WPF
{
    public partial class ColorTemperaturePicker : UserControl
    {
        /// <summary>
        /// Default is 4500, the middle of the range.
        /// </summary>
        public static readonly DependencyProperty TemperatureProperty =
            DependencyProperty.Register(
                nameof(Temperature),
                typeof(int),
                typeof(ColorTemperaturePicker),
                new PropertyMetadata(4500, OnTemperatureChanged));

        private bool colorDrag;
        /// <summary>
        /// Range bounds; CoordsToColor and HS2XY use their 4000 difference as a literal.
        /// </summary>
        private const int MinTemp = 2500;
        private const int MaxTemp = 6500;

        public ColorTemperaturePicker()
        {
            InitializeComponent();
            BackgroundImage.SizeChanged += Wheel_SizeChanged;
        }

        /// <summary>
        /// Linear map from y to temperature, clamped: on a 200-high image y = 50 gives 50 / 200 *
        /// 4000 + 2500 = 3500, and any y below 0 gives 2500.
        /// </summary>
        protected static int CoordsToColor(double y, double cy)
        {
            return ((int)(y / cy * 4000 + 2500)).Clamp1(MinTemp, MaxTemp);
        }

        /// <summary>
        /// Inverse of CoordsToColor: 3500 on a 200-high image gives (3500 - 2500) * 200 / 4000 =
        /// 50.
        /// </summary>
        protected static double HS2XY(int temperature, double cy)
        {
            return (temperature - MinTemp) * (cy / 4000.0);
        }

        private void Wheel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ChangeSelectorPosition();
            // A resize puts the selector back at the control's horizontal centre; mouse picks move
            // it again until the next resize.
            Canvas.SetLeft(Selector, ActualWidth / 2 - Selector.ActualWidth / 2);
        }

        private void ChangeSelectorPosition()
        {
            var h = HS2XY(Temperature, BackgroundImage.ActualHeight);
            Canvas.SetTop(Selector, h - Selector.ActualHeight / 2);
        }

        public int Temperature
        {
            get => (int)GetValue(TemperatureProperty);
            set => SetValue(TemperatureProperty, value);
        }

        private static void OnTemperatureChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ColorTemperaturePicker)d).OnTemperatureChanged(e);
        }

        protected virtual void OnTemperatureChanged(DependencyPropertyChangedEventArgs e)
        {
            ChangeSelectorPosition();
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (BackgroundImage.CaptureMouse()) colorDrag = true;
            var pos = e.GetPosition(BackgroundImage);
            // Pointer coordinates are truncated to int before mapping, so the temperature steps by
            // whole pixels.
            Temperature = CoordsToColor((int)pos.Y, (int)BackgroundImage.ActualHeight);
            OnColorChanged(EventArgs.Empty);
            // Only the selector follows the pointer horizontally, clamped to the image width; x
            // has no effect on Temperature.
            var p = pos.X.Clamp1(0, BackgroundImage.ActualWidth);
            Canvas.SetLeft(Selector, p - Selector.ActualWidth / 2);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (colorDrag)
            {
                var pos = e.GetPosition(BackgroundImage);
                Temperature = CoordsToColor((int)pos.Y, (int)BackgroundImage.ActualHeight);
                OnColorChanged(EventArgs.Empty);
                var p = pos.X.Clamp1(0, BackgroundImage.ActualWidth);
                Canvas.SetLeft(Selector, p - Selector.ActualWidth / 2);
            }
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            colorDrag = false;
            BackgroundImage.ReleaseMouseCapture();
        }

        /// <summary>
        /// Raised only by mouse picks, not when Temperature is set from code or through a binding.
        /// </summary>
        public event EventHandler ColorChanged;

        protected virtual void OnColorChanged(EventArgs e)
        {
            EventHandler handler = ColorChanged;
            if (handler != null)
                handler(this, e);
        }
    }
}
