/*
 * Maps named properties onto an extended RadioButton view: its checked state, label text, group
 * name and text appearance. Each AddProperty call pairs the external name with a typed controller
 * for the bindable property it writes.
 */
using System.Runtime.CompilerServices;
using AlveMex.App.PropertyControllers;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using RadioButton = Xamarin.Forms.Extended.RadioButton;

namespace AlveMex.App
{
	class RadioButtonController: ViewController
	{
        public RadioButtonController()
            : base(new RadioButton())
        {
            AddProperty(nameof(RadioButton.IsChecked), new BooleanPropertyController(RadioButton.IsCheckedProperty));
            AddProperty(nameof(RadioButton.Text), new TextPropertyController(RadioButton.TextProperty));
            AddProperty(nameof(RadioButton.GroupName), new StringPropertyController(RadioButton.GroupNameProperty));

            // "Foreground" is the one external name that differs from the view's own property. It
            // drives TextColor, and Theme.ForegroundColor is passed along with it.
            AddProperty("Foreground", new ColorPropertyController(RadioButton.TextColorProperty, Theme.ForegroundColor));
            AddProperty(nameof(RadioButton.FontFamily), new StringPropertyController(RadioButton.FontFamilyProperty));
            AddProperty(nameof(RadioButton.FontSize), new FontSizePropertyController(RadioButton.FontSizeProperty));
            AddProperty(nameof(RadioButton.FontStyle), new FontStylePropertyController(RadioButton.FontStyleProperty));
            AddProperty(nameof(RadioButton.FontWeight), new FontWeightPropertyController(RadioButton.FontWeightProperty));
        }

    }
}
