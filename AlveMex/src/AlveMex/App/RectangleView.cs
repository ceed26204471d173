/*
 * A view that draws a rectangle by passing a new Rectangle shape to ShapeStyleBase.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App
{
    internal sealed class RectangleView : ShapeStyleBase
    {
        public RectangleView()
            : base(new Xamarin.Forms.Extended.Rectangle())
        {
        }
    }
}
