/*
 * Connects a ColorWheel element to a native ColorWheelView and keeps the color in step in both
 * directions. The native view is created once in OnElementChanged and subscribed to ColorChanged,
 * and it receives the element's color. A native change is turned into an opaque RGB color, stored
 * on the element, and reported with SendColorChangedByRenderer. Later changes to the element's
 * Color property are pushed back to the native view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.Android;
using AlveMex.Views;

namespace AlveMex.Forms.Platform.Android
{
    public class ColorWheelRenderer : ViewRenderer<ColorWheel, ColorWheelView>
    {
        public ColorWheelRenderer(global::Android.Content.Context context) : base(context)
        {
            // Turns off the base renderer's automatic packaging of child element renderers.
            AutoPackage = false;
        }

        [System.Obsolete("This constructor is obsolete as of version 2.5. Please use ColorWheelRenderer(Context) instead.")]
        public ColorWheelRenderer()
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ColorWheel> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    var layout = new ColorWheelView(Context);
                    layout.ColorChanged += OnNativeColorChanged;
                    SetNativeControl(layout);
                }

                Control.SetColor(Element.Color.ToAndroid());
            }
        }

        void OnNativeColorChanged(object sender, System.EventArgs e)
        {
            var color = Control.GetColor();

            // The alpha channel is dropped: FromRgb with 0–255 integer components produces a fully
            // opaque color.
            Element.Color = Color.FromRgb((int)color.R, (int)color.G, (int)color.B);

            // If the color changed, the assignment above has already echoed it back to the native
            // view through OnElementPropertyChanged.
            Element.SendColorChangedByRenderer();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == ColorWheel.ColorProperty.PropertyName)
            {
                Control.SetColor(Element.Color.ToAndroid());
            }
        }
    }
}
