/*
 * Adapts an ISpanSizeLookup to GridLayoutManager's span lookup, reporting each position's column
 * span as its span size.
 */
using AndroidX.RecyclerView.Widget;

namespace Xamarin.Forms.Platform.Android
{
    class SpanSizeLookup : GridLayoutManager.SpanSizeLookup
    {
        ISpanSizeLookup _spanSizeLookup;

        public SpanSizeLookup(ISpanSizeLookup spanSizeLookup)
        {
            _spanSizeLookup = spanSizeLookup;
        }

        public override int GetSpanSize(int position)
        {
            return _spanSizeLookup.GetColumnSpan(position);
        }  
    }
}
