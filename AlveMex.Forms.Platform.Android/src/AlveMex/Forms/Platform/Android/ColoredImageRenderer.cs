/*
 * Shows a ColoredImage element in an Android ImageView, with an optional tint applied to the
 * image. OnElementChanged creates the ImageView, then applies the scale type, the drawable and the
 * tint. Property changes re-run only the matching update. Measurement uses the bitmap's own pixel
 * size when the drawable is a bitmap, and otherwise falls back to the measured view size.
 */
using System;
using System.ComponentModel;
using Android.Graphics.Drawables;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.Android;
using Rectangle = Xamarin.Forms.Rectangle;

namespace AlveMex.Forms.Platform.Android
{
    public class ColoredImageRenderer : ViewRenderer<ColoredImage, ImageView>
    {
        public ColoredImageRenderer(global::Android.Content.Context context) : base(context)
        {
            AutoPackage = false;
        }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use ColoredImageRenderer(Context) instead.")]
        public ColoredImageRenderer()
        {
            AutoPackage = false;
        }

        public override Xamarin.Forms.SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            // Measure fills MeasuredWidth and MeasuredHeight, which both branches below read.
            Measure(widthConstraint, heightConstraint);

            if (Control?.Drawable is BitmapDrawable bitmapDrawable)
            {
                // A zero constraint counts as unbounded. For example, constraints of 0 and 300
                // pass infinity as the width and MeasuredHeight as the height to GetScaledSize.
                var width = widthConstraint == 0 ? double.PositiveInfinity : MeasuredWidth;
                var height = heightConstraint == 0 ? double.PositiveInfinity : MeasuredHeight;

                // The bitmap's pixel dimensions and the available space go to
                // ImageHelper.GetScaledSize, and its result becomes the requested size.
                var size = ImageHelper.GetScaledSize(bitmapDrawable.Bitmap.Width, bitmapDrawable.Bitmap.Height, width, height);

                return new SizeRequest(size, MinimumSize());
            }

            return new SizeRequest(new Size(MeasuredWidth, MeasuredHeight), MinimumSize());
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ColoredImage> e)
        {
            base.OnElementChanged(e);

            // A native ImageView is created only when there was no previous element, so a renderer
            // that is switching elements keeps its existing view.
            if (e.OldElement == null)
            {
                var image = new ImageView(Context);
                image.SetPadding(0, 0, 0, 0);
                // Stores the renderer on the native view's Tag, so code that holds only the view
                // can get back to this renderer.
                image.Tag = this;
                SetNativeControl(image);
            }

            // All three updates run for every element change, so the reused view takes on the new
            // element's aspect, source and tint.
            UpdateAspect();
            UpdateDrawable();
            UpdateImageColor();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == ColoredImage.SourceProperty.PropertyName)
            {
                UpdateDrawable();
            }
            else if (e.PropertyName == ColoredImage.ImageColorProperty.PropertyName)
            {
                UpdateImageColor();
            }
            else if (e.PropertyName == Image.AspectProperty.PropertyName)
            {
                UpdateAspect();
            }
        }

        void UpdateAspect()
        {
            // Returns without doing anything after the native view has been disposed or before it
            // exists.
            if (Element == null || Control == null || Control.IsDisposed())
            {
                return;
            }

            Control.SetScaleType(Element.Aspect.ToScaleType());
        }

        void UpdateImageColor()
        {
            if (Element?.Source is not null)
            {
                // Color.Default means no tint, so any earlier filter is removed.
                if (Element.ImageColor.Equals(Xamarin.Forms.Color.Default))
                {
                    Control.ClearColorFilter();
                }
                else
                {
                    // SrcAtop paints the color only over non-transparent pixels, so the icon keeps
                    // its shape and alpha but takes on a single color.
                    Control.SetColorFilter(Element.ImageColor.ToAndroid(), global::Android.Graphics.PorterDuff.Mode.SrcAtop);
                }
            }
        }

        void UpdateDrawable()
        {
            if (Element != null)
            {
                var drawable = ImageManager.GetDrawable(Element.Source);
                // After the drawable is swapped, the element is told its native size changed, so
                // layout measures again with the new image dimensions.
                Control.SetImageDrawable(drawable);
                ((IVisualElementController)Element).NativeSizeChanged();
            }
        }
    }
}
