/*
 * Layout controller around an ExtendedScrollView that exposes vertical and horizontal scroll bar
 * visibility as settable properties.
 */
using AlveMex.App.PropertyControllers;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App
{
    internal class ScrollViewerController : LayoutController
    {
        /// <summary>
        /// Hides the base Control with the cast view, so callers reach ExtendedScrollView members
        /// without casting.
        /// </summary>
        public new ExtendedScrollView Control => (ExtendedScrollView)View;

        public ScrollViewerController()
            : base(new ExtendedScrollView())
        {
            AddProperty(nameof(ExtendedScrollView.VerticalScrollBarVisibility), new ScrollBarVisibilityPropertyController(ExtendedScrollView.VerticalScrollBarVisibilityProperty));
            AddProperty(nameof(ExtendedScrollView.HorizontalScrollBarVisibility), new ScrollBarVisibilityPropertyController(ExtendedScrollView.HorizontalScrollBarVisibilityProperty));
        }
    }
}
