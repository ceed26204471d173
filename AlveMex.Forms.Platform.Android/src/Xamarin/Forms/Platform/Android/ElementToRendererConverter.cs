/*
 * Wraps a cross-platform element in a new ItemContentView created for the given Android context.
 */
using Android.Content;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementToRendererConverter
    {
        public static ItemContentView Convert(VisualElement visualElement, Context context)
        {
            var rawView = new ItemContentView(context);
            // An element that is not a View is passed on as null.
            rawView.RealizeContent(visualElement as View);
            return rawView;
        }
    }
}
