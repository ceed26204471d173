/*
 * Draws a Shape element by setting the view's background to a GradientDrawable of the shape type
 * given at construction. The drawable is rebuilt when the element is attached and whenever fill
 * color, stroke color or stroke thickness change. The base background-color update is disabled
 * because the fill replaces the background.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.Android;

namespace AlveMex.Forms.Platform.Android
{
    public class ShapeRenderer : VisualElementRenderer<Shape>
    {
        /// <summary>
        /// Set only by the constructors, so a renderer keeps one shape type for its lifetime.
        /// </summary>
        public ShapeType ShapeType
        {
            get;
            private set;
        }

        public ShapeRenderer(Context context, ShapeType shapeType) : base(context)
        {
            AutoPackage = false;
            ShapeType = shapeType;
        }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use ShapeRenderer(Context) instead.")]
        public ShapeRenderer(ShapeType shapeType)
        {
            AutoPackage = false;
            ShapeType = shapeType;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Shape> e)
        {
            base.OnElementChanged(e);

            UpdateShape();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == Shape.FillColorProperty.PropertyName ||
                    e.PropertyName == Shape.StrokeColorProperty.PropertyName ||
                    e.PropertyName == Shape.StrokeThicknessProperty.PropertyName)
            {
                UpdateShape();
            }
        }

        protected override void UpdateBackgroundColor()
        {
            // do nothing because we take care of the background color in UpdateShape
        }

        /// <summary>
        /// Each call builds a new drawable. A stroke is added only for positive thickness,
        /// converted to pixels and truncated; for example, 1.5 at density 2 gives 3 px.
        /// </summary>
        protected void UpdateShape()
        {
            if (Element != null)
            {
                var shapeDrawable = new GradientDrawable();
                shapeDrawable.SetShape(ShapeType);
                shapeDrawable.SetColor(Element.FillColor.ToAndroid());

                if (Element.StrokeThickness > 0)
                {
                    var strokeWidth = (int)Context.ToPixels(Element.StrokeThickness);
                    shapeDrawable.SetStroke(strokeWidth, Element.StrokeColor.ToAndroid());
                }

                Background = shapeDrawable;
            }
        }
    }
}
