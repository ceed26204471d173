using AlveMex.App.PropertyControllers;
using Xamarin.Forms.Extended;

namespace AlveMex.App
{
    /// <summary>
    /// A colour-temperature picker: its Temperature (kelvin) is exposed to bindings under the name
    /// "ColorTemperature", and a temperature the user picks is written back to the bound variable.
    /// </summary>
    internal sealed class ColorTemperaturePickerController : ViewController
    {
        public ColorTemperaturePickerController() : base(new ColorTemperaturePicker())
        {
            AddProperty("ColorTemperature", new IntegerPropertyController(ColorTemperaturePicker.TemperatureProperty));

            Picker.TemperatureChangedByRenderer += (s, args) =>
            {
                Properties["ColorTemperature"].SetVariable(Picker.Temperature.ToString(), true);
            };
        }

        private ColorTemperaturePicker Picker => (ColorTemperaturePicker)View;
    }
}
