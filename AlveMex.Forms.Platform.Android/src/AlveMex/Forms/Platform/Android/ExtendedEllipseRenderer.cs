/*
 * Draws an ellipse element by passing ShapeType.Oval to the ShapeRenderer base from both
 * constructors, with automatic creation of child renderers turned off.
 */
using System;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.Android;

namespace AlveMex.Forms.Platform.Android
{
	public class ExtendedEllipseRenderer : ShapeRenderer
	{
		public ExtendedEllipseRenderer(global::Android.Content.Context context) : base(context, ShapeType.Oval)
		{
			AutoPackage = false;
		}

		[Obsolete("This constructor is obsolete as of version 2.5. Please use EllipseRenderer(Context) instead.")]
		public ExtendedEllipseRenderer() : base(ShapeType.Oval)
		{
			AutoPackage = false;
		}
	}
}
