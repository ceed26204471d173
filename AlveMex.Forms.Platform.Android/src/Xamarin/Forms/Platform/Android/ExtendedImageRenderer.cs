/*
 * Renders an ExtendedImage whose Source is already an Android Drawable into a plain ImageView.
 * Measurement scales the bitmap's size to the given constraints through ImageHelper. Aspect
 * changes map to an ImageView scale type. When Source changes, the drawable is swapped and the
 * previous bitmap is recycled unless the element keeps old sources. The element is then told its
 * native size changed so layout measures again.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;
using Xamarin.Forms.Extended;

namespace Xamarin.Forms.Platform.Android
{
    public class ExtendedImageRenderer : ViewRenderer<ExtendedImage, ImageView>
    {
        public ExtendedImageRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use ImageRenderer(Context) instead.")]
        public ExtendedImageRenderer()
        {
            AutoPackage = false;
        }

        /// <summary>
        /// Measure runs first so MeasuredWidth and MeasuredHeight are current. A zero constraint is
        /// treated as unbounded when scaling the bitmap. Drawables that are not bitmaps fall back
        /// to the measured size.
        /// </summary>
        public override SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            Measure(widthConstraint, heightConstraint);

            if (Control?.Drawable is BitmapDrawable drawable)
            {
                var widthDouble = widthConstraint == 0 ? double.PositiveInfinity : MeasuredWidth;
                var heightDouble = heightConstraint == 0 ? double.PositiveInfinity : MeasuredHeight;

                var pixel = ImageHelper.GetScaledSize(drawable.Bitmap.Width, drawable.Bitmap.Height, widthDouble, heightDouble);

                return new SizeRequest(pixel, MinimumSize());
            }
            
            return new SizeRequest(new Size(MeasuredWidth, MeasuredHeight), MinimumSize());
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ExtendedImage> e)
        {
            base.OnElementChanged(e);

            // The ImageView is created only when there was no previous element, so a renderer that
            // is reused keeps its view. The Tag points back to this renderer.
            if (e.OldElement == null)
            {
                var imageView = new ImageView(Context);
                imageView.SetPadding(0, 0, 0, 0);
                imageView.Tag = this;
                SetNativeControl(imageView);
            }

            UpdateAspect();
            UpdateDrawable();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == ExtendedImage.SourceProperty.PropertyName)
            {
                UpdateDrawable();
            }
            else if (e.PropertyName == ExtendedImage.AspectProperty.PropertyName)
            {
                UpdateAspect();
            }
        }

        void UpdateAspect()
        {
            // The IsDisposed check skips work once the Java peer of the view has been released.
            if (Element == null || Control == null || Control.IsDisposed())
                return;
            
            var type = Element.Aspect.ToScaleType();
            
            Control.SetScaleType(type);
        }

        protected override void UpdateBackgroundColor()
        {
            //skip this, ExtendedImage Matches the Padding rather than the content..to be same as Image control
        }

        void UpdateDrawable()
        {
            if (Element == null || Control == null || Control.IsDisposed())
                return;

            // The current bitmap drawable is captured before the swap so it can be released
            // afterwards.
            var oldDrawable = Control.Drawable as BitmapDrawable;

            // A Source that is not a Drawable becomes null, which clears the image.
            var source = Element.Source as Drawable;
            Control.SetImageDrawable(source);

            if (oldDrawable != null && oldDrawable != source && !Element.KeepOldSourceOnUpdate)
            {
                // The old bitmap is recycled and disposed after the swap (unless it is set again or
                // KeepOldSourceOnUpdate is set), so it must not be drawn or shared anywhere else.
                var bitmap = oldDrawable.Bitmap;
                bitmap.Recycle();
                oldDrawable.Dispose();
            }

            ((IVisualElementController) Element).NativeSizeChanged();
        }
    }
}
