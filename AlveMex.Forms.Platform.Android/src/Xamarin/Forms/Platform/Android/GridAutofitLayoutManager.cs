/*
 * Grid layout manager that chooses its span count by dividing the available extent by a set column
 * width. The count is recalculated before every layout pass. It is only recomputed when the size,
 * column width or item count has changed since the last calculation. Vertical grids measure width,
 * and horizontal grids measure height. When there are fewer items than columns, the span count is
 * capped at the total span size of those items.
 */
using System;
using Android.Content;
using AndroidX.RecyclerView.Widget;

namespace Xamarin.Forms.Platform.Android
{
    class GridAutofitLayoutManager : GridLayoutManager
    {
        /// <summary>
        /// The grid starts with two spans until the first successful recalculation replaces them.
        /// </summary>
        private const int MaxTilesSpan = 2;

        private float mColumnWidth;

        public float GetColumnWidth()
        {
            return mColumnWidth;
        }

        /// <summary>
        /// A value of -1 in these fields guarantees that the first valid layout pass recalculates.
        /// </summary>
        private float currentColumnWidth = -1f;
        private int currentWidth = -1;
        private int currentHeight = -1;
        private int currentItemCount = -1;

        public GridAutofitLayoutManager(Context context, float columnWidth) : base(context, MaxTilesSpan)
        {
            setColumnWidth(columnWidth);
        }

        public GridAutofitLayoutManager(Context context, float columnWidth, int orientation, bool reverseLayout) : base(context, MaxTilesSpan, orientation, reverseLayout)
        {
            setColumnWidth(columnWidth);
        }

        public void setColumnWidth(float columnWidth)
        {
            mColumnWidth = columnWidth;
        }

        public override void OnLayoutChildren(RecyclerView.Recycler recycler, RecyclerView.State state)
        {
            // The span count is fixed before the base class lays out the children, so each pass
            // uses the current size.
            RecalculateSpanCount(state.ItemCount);

            base.OnLayoutChildren(recycler, state);
        }

        /// <summary>
        /// The method returns without changes when there are no items, no size or a non-positive
        /// column width, so the previous span count stays. For example, width 1000 with padding 20
        /// on each side and a column width of 300 gives floor(960/300) = 3 columns. With only 2
        /// items of span 1, it gives 2 columns.
        /// </summary>
        public void RecalculateSpanCount(int itemCount)
        {
            if (itemCount <= 0)
                return;

            int width = Width;

            if (width <= 0)
                return;

            int height = Height;

            if (height <= 0)
                return;

            if (mColumnWidth <= 0)
                return;

            if (width != currentWidth || height != currentHeight || mColumnWidth != currentColumnWidth || itemCount != currentItemCount)
            {
                int widthAvailable;

                if (Orientation == Vertical)
                {
                    widthAvailable = width - PaddingRight - PaddingLeft;
                }
                else
                {
                    widthAvailable = height - PaddingTop - PaddingBottom;
                }

                // The count is at least one column, even when a single column is wider than the
                // space available.
                int columns = Math.Max(1, (int)Math.Floor(widthAvailable / mColumnWidth));

                if (itemCount < columns)
                {
                    var spanSizeLookup = GetSpanSizeLookup();
                    var itemsSpan = 0;

                    for (int i = 0; i < itemCount; i++)
                    {
                        itemsSpan += spanSizeLookup.GetSpanSize(i);
                    }

                    columns = Math.Min(itemsSpan, columns);
                }

                // The inputs are recorded only after SpanCount is set, so later passes with the
                // same values skip the work.
                SpanCount = columns;

                currentColumnWidth = mColumnWidth;
                currentWidth = width;
                currentHeight = height;
                currentItemCount = itemCount;
            }
        }
    }
}
