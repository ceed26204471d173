/*
 * Connects a cross-platform ColorPicker element to a native ColorPickerView and keeps the two
 * colors in step in both directions. OnElementChanged creates the native view once, subscribes to
 * its ColorChanged event and pushes the element's color into it. A native change is read back as
 * RGB, stored on the element, and reported through SendColorChangedByRenderer. Later changes to
 * the element's Color property are pushed back to the native view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.Android;
using AlveMex.Views;

namespace AlveMex.Forms.Platform.Android
{
    public class ColorPickerRenderer : ViewRenderer<ColorPicker, ColorPickerView>
    {
        public ColorPickerRenderer(global::Android.Content.Context context) : base(context)
        {
            // Turns off the base renderer's automatic creation of renderers for child elements.
            AutoPackage = false;
        }

        [System.Obsolete("This constructor is obsolete as of version 2.5. Please use ColorPickerRenderer(Context) instead.")]
        public ColorPickerRenderer()
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ColorPicker> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    var layout = new ColorPickerView(Context);
                    layout.ColorChanged += OnNativeColorChanged;
                    SetNativeControl(layout);
                }

                // Runs whether the control was just created or is being reused, so a reused native
                // view takes on the new element's color.
                Control.SetColor(Element.Color.ToAndroid());
            }
        }

        void OnNativeColorChanged(object sender, System.EventArgs e)
        {
            var color = Control.GetColor();

            // Only R, G and B are carried over, each cast from a 0–255 component, so the element
            // always receives an opaque color.
            Element.Color = Color.FromRgb((int)color.R, (int)color.G, (int)color.B);

            // When the color actually changed, the assignment above raises a property change, and
            // OnElementPropertyChanged sends that same color back to the native view.
            Element.SendColorChangedByRenderer();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == ColorPicker.ColorProperty.PropertyName)
            {
                Control.SetColor(Element.Color.ToAndroid());
            }
        }
    }
}
