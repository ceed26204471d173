/*
 * Item decoration that gives every RecyclerView item the same inset on all four sides. For a
 * GridAutoFitItemsLayout the inset is half the configured spacing, so two neighbouring items end
 * up one full spacing apart. For example, a horizontal spacing of 10 gives 5 on each side. Any
 * other layout gets zero insets. The spacing is converted to pixels lazily, on the first offset
 * request, and the result is cached.
 */
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using System;
using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace Xamarin.Forms.Platform.Android
{
    class EqualSpacingItemDecoration : AndroidX.RecyclerView.Widget.RecyclerView.ItemDecoration
    {
        readonly double _verticalSpacing;
        readonly double _horizontalSpacing;
        /// <summary>
        /// A value of -1 means "not yet converted". The conversion needs a Context, which is only
        /// available through the parent RecyclerView in GetItemOffsets.
        /// </summary>
        int _adjustedVerticalSpacing = -1;
        int _adjustedHorizontalSpacing = -1;

        public EqualSpacingItemDecoration(IItemsLayout itemsLayout)
        {
            if (itemsLayout == null)
            {
                throw new ArgumentNullException(nameof(itemsLayout));
            }

            if (itemsLayout is GridAutoFitItemsLayout grid)
            {
                _horizontalSpacing = grid.HorizontalItemSpacing / 2;
                _verticalSpacing = grid.VerticalItemSpacing / 2;
            }
            else
            {
                _horizontalSpacing = 0;
                _verticalSpacing = 0;
            }
        }

        public override void GetItemOffsets(global::Android.Graphics.Rect outRect, global::Android.Views.View view, AndroidX.RecyclerView.Widget.RecyclerView parent, AndroidX.RecyclerView.Widget.RecyclerView.State state)
        {
            base.GetItemOffsets(outRect, view, parent, state);

            if (_adjustedVerticalSpacing == -1)
            {
                // This conversion runs once and is reused for every item. The cast truncates, so
                // 2.5 units at a density of 3 gives 7.5, stored as 7.
                _adjustedVerticalSpacing = (int)parent.Context.ToPixels(_verticalSpacing);
            }

            if (_adjustedHorizontalSpacing == -1)
            {
                _adjustedHorizontalSpacing = (int)parent.Context.ToPixels(_horizontalSpacing);
            }

            // Left and right use the horizontal half-spacing, while top and bottom use the
            // vertical one. Items at the outer edges therefore also get a half-spacing margin.
            outRect.Left = _adjustedHorizontalSpacing;
            outRect.Right = _adjustedHorizontalSpacing;
            outRect.Bottom = _adjustedVerticalSpacing;
            outRect.Top = _adjustedVerticalSpacing;
        }
    }
}
