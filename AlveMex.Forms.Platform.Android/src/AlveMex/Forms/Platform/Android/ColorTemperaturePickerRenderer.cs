/*
 * Connects a ColorTemperaturePicker element to a native ColorTemperaturePickerView and keeps the
 * temperature value in step in both directions. OnElementChanged creates the native view once,
 * hooks its TemperatureChanged event and pushes the element's Temperature into it. A native change
 * is copied onto the element and reported through SendTemperatureChangedByRenderer. Later
 * Temperature property changes are pushed back to the native view.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.Android;
using AlveMex.Views;

namespace AlveMex.Forms.Platform.Android
{
    public class ColorTemperaturePickerRenderer : ViewRenderer<ColorTemperaturePicker, ColorTemperaturePickerView>
    {
        public ColorTemperaturePickerRenderer(global::Android.Content.Context context) : base(context)
        {
            // Turns off automatic creation of child element renderers by the base renderer.
            AutoPackage = false;
        }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use ColorTemperaturePickerRenderer(Context) instead.")]
        public ColorTemperaturePickerRenderer()
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ColorTemperaturePicker> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    var layout = new ColorTemperaturePickerView(Context);
                    layout.TemperatureChanged += OnNativeColorChanged;
                    SetNativeControl(layout);
                }

                // Also runs for a reused control, so it shows the new element's temperature.
                Control.SetTemperature(Element.Temperature);
            }
        }

        void OnNativeColorChanged(object sender, EventArgs e)
        {
            // If the value differs, this assignment raises a property change that calls
            // SetTemperature on the native view with the value just read from it.
            Element.Temperature = Control.GetTemperature();

            Element.SendTemperatureChangedByRenderer();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == ColorTemperaturePicker.TemperatureProperty.PropertyName)
            {
                Control.SetTemperature(Element.Temperature);
            }
        }
    }
}
