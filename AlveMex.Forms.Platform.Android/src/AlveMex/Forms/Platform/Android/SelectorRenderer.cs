/*
 * Shared base for renderers of Selector elements backed by an Android AdapterView. SelectedIndex
 * and ItemsSource changes are routed to the abstract UpdateSelection and UpdateItemsSource, which
 * subclasses implement against their own adapter. It also provides a rounded, bordered background
 * drawable built from the element's corner radius and border settings.
 */
using Android.Runtime;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.Android;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using System.ComponentModel;
using Android.Widget;
using Android.Content;

namespace AlveMex.Forms.Platform.Android
{
    public abstract class SelectorRenderer<TView, TNativeView> : ViewRenderer<TView, TNativeView>
        where TView : Selector
        where TNativeView : global::Android.Widget.AdapterView
    {
        public SelectorRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected abstract void UpdateItemsSource();
        protected abstract void UpdateSelection();

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == Selector.SelectedIndexProperty.PropertyName)
            {
                UpdateSelection();
            }
            else if (e.PropertyName == Selector.ItemsSourceProperty.PropertyName)
            {
                UpdateItemsSource();
            }
        }

        /// <summary>
        /// Corner radius and stroke are converted to pixels and applied only when greater than
        /// zero. Without an element, a plain ColorDrawable is returned.
        /// </summary>
        protected Drawable CreateShapeDrawable(Color color)
        {
            if (Element != null)
            {
                GradientDrawable shapeDrawable = new GradientDrawable();

                if (Element.CornerRadius > 0)
                {
                    shapeDrawable.SetCornerRadius(Context.ToPixels(Element.CornerRadius));
                }

                shapeDrawable.SetShape(ShapeType.Rectangle);
                shapeDrawable.SetColor(color.ToAndroid());

                if (Element.BorderWidth > 0)
                {
                    shapeDrawable.SetStroke((int)Context.ToPixels(Element.BorderWidth), Element.BorderColor.ToAndroid());
                }

                return shapeDrawable;
            }

            return new ColorDrawable(color.ToAndroid());
        }
    }
}
