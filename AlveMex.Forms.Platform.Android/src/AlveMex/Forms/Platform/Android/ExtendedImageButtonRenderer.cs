/*
 * Renders an ExtendedImageButton as a native Android ImageButton. OnElementChanged creates the
 * button on first attach and attaches shared touch and click listeners. It stores the renderer in
 * the button's Tag so those stateless listeners can route events back to the element. It then
 * pushes aspect, image, tint, background shape and padding to the control, and
 * OnElementPropertyChanged re-runs only the update that matches the changed property. Background
 * color, border and corner radius are combined into one drawable, so the base background-color
 * update is turned off.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using AView = Android.Views.View;
using AImageButton = Android.Widget.ImageButton;
using AImageView = Android.Widget.ImageView;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

namespace AlveMex.Forms.Platform.Android
{
    public class ExtendedImageButtonRenderer : ViewRenderer<ExtendedImageButton, AImageButton>
    {
        public ExtendedImageButtonRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use ImageButtonRenderer(Context) instead.")]
        public ExtendedImageButtonRenderer()
        {
            AutoPackage = false;
        }

        /// <summary>
        /// Builds a rectangle GradientDrawable filled with the given color. Corner radius and
        /// stroke are converted from device-independent units to pixels and set only when greater
        /// than zero. For example, BorderWidth 1.5 at density 2 gives a 3 px stroke, and at density
        /// 1.5 it gives 2.25, truncated to 2. With no element attached there is nothing to read
        /// borders from, so it falls back to a plain ColorDrawable.
        /// </summary>
        Drawable CreateShapeDrawable(Color color)
        {
            if (Element != null)
            {
                var shapeDrawable = new GradientDrawable();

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

        /// <summary>
        /// Measure runs first so that MeasuredWidth and MeasuredHeight hold current values. Bitmap
        /// images are sized by ImageHelper.GetScaledSize from the bitmap's pixel size, the
        /// available space and the padding in pixels. Any other drawable, or none, reports the
        /// measured size.
        /// </summary>
        public override SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            Measure(widthConstraint, heightConstraint);


            var drawable = Control?.Drawable as BitmapDrawable;
            if (drawable != null)
            {
                // A zero constraint is treated as unbounded, so the image is scaled only against
                // the other axis.
                double width = widthConstraint == 0 ? double.PositiveInfinity : MeasuredWidth;
                double height = heightConstraint == 0 ? double.PositiveInfinity : MeasuredHeight;

                var padding = new Thickness(
                    (int)Context.ToPixels(Element.Padding.Left),
                    (int)Context.ToPixels(Element.Padding.Top),
                    (int)Context.ToPixels(Element.Padding.Right),
                    (int)Context.ToPixels(Element.Padding.Bottom)
                );

                return new SizeRequest(
                    ImageHelper.GetScaledSize(drawable.Bitmap.Width, drawable.Bitmap.Height, width, height, padding),
                    MinimumSize());
            }

            return new SizeRequest(new Size(MeasuredWidth, MeasuredHeight), MinimumSize());
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ExtendedImageButton> e)
        {
            base.OnElementChanged(e);

            // The native button is created only on first attach; a renderer that is reused for a
            // new element keeps its existing button and listeners.
            if (e.OldElement == null)
            {
                var button = new AImageButton(Context);
                button.SetOnTouchListener(new ButtonTouchListener());
                button.SetOnClickListener(new ButtonClickListener());

                // The listener classes hold no reference to the renderer; they recover it from
                // this Tag, so removing this line would silently stop all press and click events.
                button.Tag = this;

                SetNativeControl(button);
            }
            if (e.NewElement == null)
            {
                return;
            }

            // All five updates run so that the new element's full state replaces whatever the
            // reused control showed before.
            UpdateAspect();
            UpdateDrawable();
            UpdateImageColor();
            UpdateBackgroundShape();
            UpdatePadding();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == ExtendedImageButton.SourceProperty.PropertyName)
            {
                UpdateDrawable();
            }
            else if (e.PropertyName == ExtendedImageButton.ImageColorProperty.PropertyName)
            {
                UpdateImageColor();
            }
            else if (e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName ||
                     e.PropertyName == ExtendedImageButton.BorderColorProperty.PropertyName ||
                     e.PropertyName == ExtendedImageButton.BorderWidthProperty.PropertyName ||
                     e.PropertyName == ExtendedImageButton.CornerRadiusProperty.PropertyName)
            {
                UpdateBackgroundShape();
            }
            else if (e.PropertyName == ExtendedImageButton.PaddingProperty.PropertyName)
            {
                UpdatePadding();
            }
            else if (e.PropertyName == ExtendedImageButton.AspectProperty.PropertyName)
            {
                UpdateAspect();
            }
        }

        private void UpdateAspect()
        {
            // Setting the scale type on a disposed Java peer would fail, so disposal is checked
            // along with null.
            if (Element == null || Control == null || Control.IsDisposed())
            {
                return;
            }

            Control.SetScaleType(Element.Aspect.ToScaleType());
        }

        void UpdateBackgroundShape()
        {
            if (Element != null && Control != null)
            {
                // A fresh drawable replaces the background on every call rather than mutating the
                // old one.
                Control.Background = CreateShapeDrawable(Element.BackgroundColor);
            }
        }

        protected override void UpdateBackgroundColor()
        {
            // do nothing because we take care of the background color in UpdateBackgroundShape
        }

        private void UpdateDrawable()
        {
            // ImageManager.GetDrawable resolves the element's image source, and the result is
            // handed to the control as is.
            var drawable = ImageManager.GetDrawable(Element.Source);
            Control.SetImageDrawable(drawable);
        }


        private void UpdateImageColor()
        {
            // Tint is applied only when there is a source. Color.Default clears the filter. Any
            // other color uses SrcAtop, which paints the color only over the image's drawn pixels
            // and keeps its transparency.
            if (Element.Source != null)
            {
                if (Element.ImageColor.Equals(Color.Default))
                {
                    Control.ClearColorFilter();
                }
                else
                {
                    Control.SetColorFilter(Element.ImageColor.ToAndroid(), PorterDuff.Mode.SrcAtop);
                }
            }

        }

        void UpdatePadding()
        {
            // Zero padding is applied directly. Otherwise each side is converted from
            // device-independent units to pixels and truncated to int.
            if (Element.Padding == default(Thickness))
            {
                Control.SetPadding(0, 0, 0, 0);
            }
            else
            {
                Control.SetPadding(
                    (int)Context.ToPixels(Element.Padding.Left), (int)Context.ToPixels(Element.Padding.Top),
                    (int)Context.ToPixels(Element.Padding.Right), (int)Context.ToPixels(Element.Padding.Bottom));
            }
        }

        /// <summary>
        /// Forwards a click to the element's SendClicked through the renderer found in the view's
        /// Tag; views without such a tag are ignored.
        /// </summary>
        public class ButtonClickListener : Java.Lang.Object, AImageButton.IOnClickListener
        {
            public void OnClick(AView v)
            {
                if (v.Tag is ExtendedImageButtonRenderer extendedImageButton)
                {
                    extendedImageButton.Element.SendClicked();
                }
            }
        }

        public class ButtonTouchListener : Java.Lang.Object, AView.IOnTouchListener
        {
            public bool OnTouch(AView view, MotionEvent motionEvent)
            {
                if (view.Tag is ExtendedImageButtonRenderer extendedImageButton)
                {
                    // ActionMasked strips the pointer index. Down, Up and Cancel map to pressed,
                    // released and canceled, and every other action, such as Move, is ignored.
                    switch (motionEvent.ActionMasked)
                    {
                        case MotionEventActions.Down:
                            extendedImageButton.Element.SendPressed();
                            break;
                        case MotionEventActions.Up:
                            extendedImageButton.Element.SendReleased();
                            break;
                        case MotionEventActions.Cancel:
                            extendedImageButton.Element.SendCanceled();
                            break;
                    }
                }

                //returning false to keep this consistent with other controls and let events fall through.
                return false;
            }
        }
    }
}
