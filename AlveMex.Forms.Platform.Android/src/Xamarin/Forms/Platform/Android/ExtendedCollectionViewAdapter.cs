/*
 * Adapter for ExtendedCollectionView built on the groupable items adapter. It adds three things.
 * Item clicks are reported when selection is disabled. Swipe-to-dismiss and drag-to-move callbacks
 * come from the item touch helper. Items are given a fixed size when the layout is a
 * GridAutoFitItemsLayout. Dismissal edits the bound source list directly. Moves delegate the data
 * change to the view's MoveItemDelegate and then notify RecyclerView.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Android.Content;
using XamarinItemTouchHelper;
using AX = AndroidX.Core.View;
using Xamarin.Forms.Extended;

namespace Xamarin.Forms.Platform.Android
{
    public class ExtendedCollectionViewAdapter : GroupableItemsViewAdapter<GroupableItemsView, IGroupableItemsViewSource>,
        IItemTouchHelperAdapter
    {
        protected readonly ExtendedCollectionView ExtendedCollectionView;
        public bool IsAttachedToWindow { get; set; }
        
        internal ExtendedCollectionViewAdapter(ExtendedCollectionView selectableItemsView, Func<View, Context, ItemContentView> createView = null)
            : base(selectableItemsView, createView)
        {
            ExtendedCollectionView = selectableItemsView;
        }

        /// <summary>
        /// The base method handles selection first. A separate item-clicked event is raised only
        /// when SelectionMode is None, because otherwise the tap is already reported as a
        /// selection.
        /// </summary>
        protected override void SelectableClicked(object sender, int adapterPosition)
        {
            base.SelectableClicked(sender, adapterPosition);

            if (ExtendedCollectionView.SelectionMode == SelectionMode.None)
            {
                ExtendedCollectionView.SendItemClicked(ItemsSource.GetItem(adapterPosition));
            }
        }

        public void OnItemDismiss(int position)
        {
            // Only IList sources are changed; other sources leave the item in place. No removal
            // notification is sent from here, so the display updates only if the list reports the
            // change itself.
            if (ExtendedCollectionView?.ItemsSource is IList list)
            {
                list.RemoveAt(position);
            }
        }

        public bool OnItemMove(int fromPosition, int toPosition)
        {
            // The delegate reorders the underlying data, and NotifyItemMoved then animates the
            // row. Returning true tells the touch helper the move was accepted.
            ExtendedCollectionView
                ?.MoveItemDelegate
                .MoveItem(ExtendedCollectionView, fromPosition, toPosition);
            
            NotifyItemMoved(fromPosition, toPosition);

            return true;
        }
        
        protected override void BindTemplatedItemViewHolder(TemplatedItemViewHolder templatedItemViewHolder, object context)
        {
            if (ExtendedCollectionView.ItemsLayout is GridAutoFitItemsLayout gridAutoFitItemsLayout)
            {
                var nativeContext = Forms.Context;
                var columnSpan = gridAutoFitItemsLayout.SpanSizeLookup.GetColumnSpanFromItem(context);

                // The item width covers its column span plus the gaps between the spanned columns.
                // For example, a span of 2, an ItemWidth of 100 and a spacing of 10 give 2*100 +
                // 10*1 = 210, before pixel conversion.
                var itemWidth = columnSpan * gridAutoFitItemsLayout.ItemWidth + gridAutoFitItemsLayout.HorizontalItemSpacing * (columnSpan - 1);
                
                templatedItemViewHolder.Bind(context, ItemsView, null, new Size(
                    nativeContext.ToPixels(itemWidth),
                    nativeContext.ToPixels(gridAutoFitItemsLayout.ItemHeight)));
            }
            else
            {
                base.BindTemplatedItemViewHolder(templatedItemViewHolder, context);
            }
        }
    }
}
