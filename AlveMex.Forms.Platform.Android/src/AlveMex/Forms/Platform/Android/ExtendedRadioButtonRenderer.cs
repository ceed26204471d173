/*
 * Renders an Extended RadioButton as a SoftRadioButton and acts as the control's own
 * checked-change listener. OnElementChanged creates the control only when none exists, giving it a
 * tint list, an optional group and the listener. It then pushes checked state, text, color,
 * typeface and font size. Property changes re-push only the matching value. Native checked changes
 * flow back through SetIsCheckedFromRenderer, and Dispose detaches the listener.
 */
using System.ComponentModel;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using AView = Android.Views.View;
using Button = Android.Widget.Button;
using Size = Xamarin.Forms.Size;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.Android;
using AlveMex.Views;

namespace AlveMex.Forms.Platform.Android
{
    public class ExtendedRadioButtonRenderer : ViewRenderer<Xamarin.Forms.Extended.RadioButton, SoftRadioButton>, CompoundButton.IOnCheckedChangeListener
    {
        /// <summary>
        /// UpdateTypeface compares against this and skips assigning a typeface equal to it.
        /// </summary>
        Typeface _lastTypeface = Typeface.Default;
        public ExtendedRadioButtonRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void Dispose(bool disposing)
        {
            // The listener is cleared on disposal so the native control does not call back into
            // this renderer afterwards.
            if (disposing && Control != null)
            {
                Control.SetOnCheckedChangeListener(null);
            }

            base.Dispose(disposing);

        }

        public override SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            SizeRequest baseRequest = base.GetDesiredSize(widthConstraint, heightConstraint);

            // A zero base width is replaced by the width constraint. When the constraint is zero
            // or negative, a width read from a theme attribute in dp is used instead. Both request
            // and minimum get that width and keep their heights; for example, a constraint of 300
            // yields width 300.
            if (baseRequest.Request.Width == 0)
            {
                int width = widthConstraint;
                if (widthConstraint <= 0)
                {
                    width = (int)Context.GetThemeAttributeDp(16843632);
                }

                baseRequest = new SizeRequest(new Size(width, baseRequest.Request.Height), new Size(width, baseRequest.Minimum.Height));
            }

            return baseRequest;
        }

        private ColorStateList CreateTintList()
        {
            // State sets are matched in order and the first match wins. Checked maps to the accent
            // color, and the empty set matches every other state and maps to the foreground color.
            // Swapping the two entries would make the empty set match everything, so the accent
            // would never show.
            return new ColorStateList(
            new int[][]
            {
                new int[] { global::Android.Resource.Attribute.StateChecked },
                new int[] { }
            },
            new int[]
            {
                (int)Theme.AccentColor.ToAndroid(),
                (int)Theme.ForegroundColor.ToAndroid()
            });
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Extended.RadioButton> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    var radioButton = new SoftRadioButton(Context);
                    radioButton.SupportButtonTintList = CreateTintList();

                    // The group is joined only here at creation; the GroupName branch in
                    // OnElementPropertyChanged does nothing.
                    if (e.NewElement.GroupName != null)
                    {
                        radioButton.AddToGroup(e.NewElement.GroupName);
                    }

                    radioButton.SetOnCheckedChangeListener(this);
                    SetNativeControl(radioButton);
                }

                // These run for every new element, whether the control was just created or reused.
                Control.Checked = Element.IsChecked;
                Control.Text = Element.Text;
                Control.SetTextColor(Element.TextColor.ToAndroid());
                UpdateTypeface();
                UpdateFontSize();
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == Xamarin.Forms.Extended.RadioButton.IsCheckedProperty.PropertyName)
            {
                Control.Checked = Element.IsChecked;
            }
            else if (e.PropertyName == Xamarin.Forms.Extended.RadioButton.GroupNameProperty.PropertyName)
            {
            }
            else if (e.PropertyName == Xamarin.Forms.Extended.RadioButton.TextProperty.PropertyName)
            {
                Control.Text = Element.Text;
            }
            else if (e.PropertyName == Xamarin.Forms.Extended.RadioButton.TextColorProperty.PropertyName)
            {
                Control.SetTextColor(Element.TextColor.ToAndroid());
            }
            else if (e.PropertyName == Xamarin.Forms.Extended.RadioButton.FontFamilyProperty.PropertyName ||
                e.PropertyName == Xamarin.Forms.Extended.RadioButton.FontStyleProperty.PropertyName ||
                e.PropertyName == Xamarin.Forms.Extended.RadioButton.FontWeightProperty.PropertyName)
            {
                UpdateTypeface();
            }
            else if (e.PropertyName == Xamarin.Forms.Extended.RadioButton.FontSizeProperty.PropertyName)
            {
                UpdateFontSize();
            }
        }

        /// <summary>
        /// Explicit interface implementation called by the native control, which passes the new
        /// state to the element through SetIsCheckedFromRenderer.
        /// </summary>
        void CompoundButton.IOnCheckedChangeListener.OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {
            Element.SetIsCheckedFromRenderer(isChecked);
        }

        void UpdateFontSize()
        {
            // Sp units make the text size follow the user's font-scale setting.
            Control.SetTextSize(ComplexUnitType.Sp, (float)Element.FontSize);
        }

        void UpdateTypeface()
        {
            // Element.ToTypeface combines the element's font family, style and weight.
            var newTypeFace = Element.ToTypeface();
            if (newTypeFace != _lastTypeface)
            {
                Control.Typeface = newTypeFace;
            }
        }
    }
}
