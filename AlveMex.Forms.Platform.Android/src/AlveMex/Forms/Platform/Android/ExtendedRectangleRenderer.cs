/*
 * Rectangle renderer: a ShapeRenderer whose shape type is fixed to Rectangle, with AutoPackage
 * turned off in both constructors.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.Android;
using System;

namespace AlveMex.Forms.Platform.Android
{
    public class ExtendedRectangleRenderer : ShapeRenderer
    {
        public ExtendedRectangleRenderer(Context context) : base(context, ShapeType.Rectangle)
        {
            AutoPackage = false;
        }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use RectangleRenderer(Context) instead.")]
        public ExtendedRectangleRenderer() : base(ShapeType.Rectangle)
        {
            AutoPackage = false;
        }
    }
}
