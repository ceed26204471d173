using System;

namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// Picks a Color; the platform reports a colour the user picked through
    /// SendColorChangedByRenderer, after setting Color.
    /// </summary>
    public class ColorPicker : View
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(ColorPicker), Color.White, BindingMode.TwoWay);

        public event EventHandler ColorChangedByRenderer;

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public void SendColorChangedByRenderer()
        {
            ColorChangedByRenderer?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A ColorPicker drawn as a hue and saturation wheel.
    /// </summary>
    public class ColorWheel : ColorPicker
    {
    }

    /// <summary>
    /// Picks a white colour temperature in kelvin; the platform reports a pick through
    /// SendTemperatureChangedByRenderer, after setting Temperature.
    /// </summary>
    public class ColorTemperaturePicker : View
    {
        public static readonly BindableProperty TemperatureProperty = BindableProperty.Create(nameof(Temperature), typeof(int), typeof(ColorTemperaturePicker), 4500, BindingMode.TwoWay);

        public event EventHandler TemperatureChangedByRenderer;

        public int Temperature
        {
            get { return (int)GetValue(TemperatureProperty); }
            set { SetValue(TemperatureProperty, value); }
        }

        public void SendTemperatureChangedByRenderer()
        {
            TemperatureChangedByRenderer?.Invoke(this, EventArgs.Empty);
        }
    }
}
