/*
 * Reads a dimension attribute from the context's theme and converts it to device-independent
 * units, or returns -1 when the theme does not define the attribute.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Java.Util;

namespace AlveMex.Forms.Platform.Android
{
    public static class ContextExtensions
    {
        internal static double GetThemeAttributeDp(this Context self, int resource)
        {
            using var typedValue = new TypedValue();

            if (!self.Theme.ResolveAttribute(resource, typedValue, true))
                return -1;

            var valueInPx = TypedValue.ComplexToDimension(typedValue.Data, self.Resources.DisplayMetrics);

            return Xamarin.Forms.Platform.Android.ContextExtensions.FromPixels(self, valueInPx);
        }
    }
}
