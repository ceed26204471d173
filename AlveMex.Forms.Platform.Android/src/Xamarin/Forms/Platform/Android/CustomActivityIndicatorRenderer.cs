/*
 * Displays an ActivityIndicator as a Material CircularProgressIndicator that is always
 * indeterminate. The native control is created the first time an element arrives; later changes
 * reuse it. The element's Color tints the spinner, and IsRunning controls visibility. Both are
 * applied in full on each element change and then individually when their property changes. The
 * update methods return early while either side is missing.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Google.Android.Material.ProgressIndicator;

namespace Xamarin.Forms.Platform.Android
{
    public class CustomActivityIndicatorRenderer : ViewRenderer<ActivityIndicator, CircularProgressIndicator>
    {
        public CustomActivityIndicatorRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use ActivityIndicatorRenderer(Context) instead.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public CustomActivityIndicatorRenderer()
        {
            AutoPackage = false;
        }

        protected override CircularProgressIndicator CreateNativeControl()
        {
            return new CircularProgressIndicator(Context)
            {
                Indeterminate = true
            };
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ActivityIndicator> e)
        {
            base.OnElementChanged(e);

            // A control is created only when none exists yet, so switching elements keeps the same
            // native indicator.
            if (Control == null)
            {
                var indicator = CreateNativeControl();
                SetNativeControl(indicator);
            }

            // Both values are pushed on every element change, so a newly assigned element's colour
            // and running state appear immediately.
            UpdateColor();
            UpdateVisibility();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == ActivityIndicator.IsRunningProperty.PropertyName)
            {
                UpdateVisibility();
            }
            else if (e.PropertyName == ActivityIndicator.ColorProperty.PropertyName)
            {
                UpdateColor();
            }
        }

        void UpdateColor()
        {
            if (Element == null || Control == null)
                return;

            var color = Element.Color;

            // A non-default colour tints the spinner with SrcIn, which keeps the drawable's shape
            // and alpha but replaces its colour. The default colour clears the filter so the
            // theme's colour returns.
            if (!color.IsDefault)
            {
                var drawable = Control.IndeterminateDrawable;

                drawable?.SetColorFilter(color.ToAndroid(),
                    FilterMode.SrcIn);
            }
            else
            {
                Control.IndeterminateDrawable?.ClearColorFilter();
            }
        }

        void UpdateVisibility()
        {
            if (Element == null || Control == null)
                return;
            
            // Invisible keeps the indicator's space in the layout, so starting or stopping it does
            // not shift neighbouring views.
            Control.Visibility = Element.IsRunning ? global::Android.Views.ViewStates.Visible : global::Android.Views.ViewStates.Invisible;
        }
    }
}
