/*
 * Converts Xamarin.Forms LayoutAlignment values into Android equivalents: a TextAlignment for text
 * inside a view, and separate horizontal and vertical GravityFlags for placing a child. Start and
 * End map to start/end or edge values, and Center maps to the matching centre value.
 */
using Xamarin.Forms;

namespace AlveMex.Forms.Platform.Android
{
    static class AlignmentExtensions
    {
        internal static global::Android.Views.TextAlignment ToTextAlignment(this LayoutAlignment alignment)
        {
            switch (alignment)
            {
                case LayoutAlignment.Start:
                    return global::Android.Views.TextAlignment.ViewStart;
                case LayoutAlignment.Center:
                    return global::Android.Views.TextAlignment.Center;
                case LayoutAlignment.End:
                    return global::Android.Views.TextAlignment.ViewEnd;
                // Any other value, including Fill, falls back to ViewStart because TextAlignment
                // has no fill option.
                default:
                    return global::Android.Views.TextAlignment.ViewStart;
            }
        }

        internal static global::Android.Views.GravityFlags ToHorizontalGravityFlags(this LayoutAlignment alignment)
        {
            switch (alignment)
            {
                case LayoutAlignment.Start:
                    return global::Android.Views.GravityFlags.Start;
                case LayoutAlignment.Center:
                    return global::Android.Views.GravityFlags.CenterHorizontal;
                case LayoutAlignment.End:
                    return global::Android.Views.GravityFlags.End;
                // Unlike text alignment, any other value such as Fill becomes FillHorizontal, so
                // the child stretches across the width.
                default:
                    return global::Android.Views.GravityFlags.FillHorizontal;
            }
        }

        internal static global::Android.Views.GravityFlags ToVerticalGravityFlags(this LayoutAlignment alignment)
        {
            switch (alignment)
            {
                case LayoutAlignment.Start:
                    // Vertical Start and End map to the absolute Top and Bottom edges.
                    return global::Android.Views.GravityFlags.Top;
                case LayoutAlignment.Center:
                    return global::Android.Views.GravityFlags.CenterVertical;
                case LayoutAlignment.End:
                    return global::Android.Views.GravityFlags.Bottom;
                default:
                    return global::Android.Views.GravityFlags.FillVertical;
            }
        }
    }
}
