/*
 * Android renderer for ExtendedCollectionView that adds drag-to-reorder, a bordered background and
 * an auto-fit grid to the stock collection view renderer. An ItemTouchHelper is attached in the
 * constructor. Its callback is pointed at the current adapter after each items-source or
 * sizing-strategy change, and long-press drag follows CanReorderItems. Window attach and detach
 * events are copied into the adapter's IsAttachedToWindow flag, including for adapters created
 * later. Background colour, border and grid spacing are combined into padding and a drawable in
 * one method.
 */
using System;
using System.ComponentModel;
using System.Linq;
using XamarinItemTouchHelper;
using AndroidX.RecyclerView.Widget;
using Android.Content;
using Android.Graphics.Drawables;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.Android;

using FormsApp = Xamarin.Forms.Application;

namespace AlveMex.Forms.Platform.Android
{
    public class ExtendedCollectionViewRenderer : CollectionViewRenderer, IVisualElementRenderer
    {
        /// <summary>
        /// Null when ItemsView is not an ExtendedCollectionView, so the members that read element
        /// properties test it first.
        /// </summary>
        public ExtendedCollectionView ExtendedElement => ItemsView as ExtendedCollectionView;

        private ItemTouchHelper _itemTouchHelper;
        private SimpleItemTouchHelperCallback _itemTouchHelperCallback;
        /// <summary>
        /// Kept so that an adapter created after attachment can start with the right
        /// IsAttachedToWindow value.
        /// </summary>
        private bool _isAttached;
        private bool _disposed = false;

        public ExtendedCollectionViewRenderer(Context context) : base(context)
        {
            // After these calls, swiping stays disabled and long-press drag is enabled.
            // UpdateCanReorderItems later sets drag from the element's CanReorderItems.
            _itemTouchHelperCallback = new SimpleItemTouchHelperCallback();
            _itemTouchHelperCallback.SetItemViewSwipeEnabled(false);
            _itemTouchHelperCallback.SetLongPressDragEnabled(false);
            _itemTouchHelperCallback.SetItemViewSwipeEnabled(false);
            _itemTouchHelperCallback.SetLongPressDragEnabled(true);

            _itemTouchHelper = new ItemTouchHelper(_itemTouchHelperCallback);
            _itemTouchHelper.AttachToRecyclerView(this);
        }

        protected override void Dispose(bool disposing)
        {
            // The _disposed flag makes repeated Dispose calls skip this cleanup, while the base
            // Dispose still runs each time.
            if (disposing && !_disposed)
            {
                _itemTouchHelperCallback = null;

                if (_itemTouchHelper != null)
                {
                    // Attaching to null detaches the helper from this view before it is disposed.
                    _itemTouchHelper?.AttachToRecyclerView(null);
                    _itemTouchHelper?.Dispose();
                    _itemTouchHelper = null;
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }

#pragma warning disable CS0618
        /// <summary>
        /// Measures with the given constraints, then for the auto-fit grid narrows the width to the
        /// space the columns use. Example: 3 spans with a 120 px column width give 360, so a
        /// measured width of 400 reports 360, while a measured width of 300 stays 300.
        /// </summary>
        SizeRequest IVisualElementRenderer.GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            Measure(widthConstraint, heightConstraint);

            var layoutManager = GetLayoutManager();

            if (layoutManager is GridAutofitLayoutManager)
            {
                var grid = layoutManager as GridAutofitLayoutManager;
                return new SizeRequest(new Size(Math.Min(grid.SpanCount * grid.GetColumnWidth(), MeasuredWidth), MeasuredHeight));
            }

            return new SizeRequest(new Size(MeasuredWidth, MeasuredHeight));
        }
#pragma warning restore CS0618

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            _isAttached = true;

            UpdateAdapterIsAttachedToWindow();
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();

            _isAttached = false;

            UpdateAdapterIsAttachedToWindow();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs changedProperty)
        {
            base.OnElementPropertyChanged(sender, changedProperty);

            // Border colour and border width both rebuild the whole background, because they share
            // one drawable. A sizing-strategy change re-points the drag callback at the adapter.
            if (changedProperty.Is(ExtendedCollectionView.CanReorderItemsProperty))
            {
                UpdateCanReorderItems();
            }
            else if (changedProperty.Is(ExtendedCollectionView.BorderColorProperty))
            {
                UpdateBackgroundDrawable();
            }
            else if (changedProperty.Is(ExtendedCollectionView.BorderWidthProperty))
            {
                UpdateBackgroundDrawable();
            }
            else if (changedProperty.Is(StructuredItemsView.ItemSizingStrategyProperty))
            {
                UpdateTouchHelper();
            }
        }

        protected override void SetUpNewElement(GroupableItemsView newElement)
        {
            // Null is let through, but any other element type is rejected before the base renderer
            // sees it.
            if (newElement != null && !(newElement is ExtendedCollectionView))
            {
                throw new ArgumentException($"{nameof(newElement)} must be of type {nameof(ExtendedCollectionView)}");
            }

            base.SetUpNewElement(newElement);

            // Reapplied for each new element so that long-press drag matches that element's
            // CanReorderItems.
            UpdateCanReorderItems();
        }

        private void UpdateAdapterIsAttachedToWindow()
        {
            if (ItemsViewAdapter is ExtendedCollectionViewAdapter)
            {
                ((ExtendedCollectionViewAdapter)ItemsViewAdapter).IsAttachedToWindow = _isAttached;
            }
        }

        /// <summary>
        /// For a GridAutoFitItemsLayout, padding starts at minus half the item spacing on each
        /// side, and then the border width is added. Example at density 2: vertical spacing 8 gives
        /// ToPixels(4) = 8, so padding is -8; a border width of 1 adds 2, giving -6 at the top and
        /// bottom.
        /// </summary>
        private void UpdateBackgroundDrawable()
        {
            if (ExtendedElement != null)
            {
                int paddingTop = 0;
                int paddingBottom = 0;
                int paddingLeft = 0;
                int paddingRight = 0;

                var grid = ExtendedElement.ItemsLayout as GridAutoFitItemsLayout;

                if (grid != null)
                {
                    paddingTop = paddingBottom = -(int)Context.ToPixels(grid.VerticalItemSpacing / 2);

                    paddingLeft = paddingRight = -(int)Context.ToPixels(grid.HorizontalItemSpacing / 2);
                }

                if (ExtendedElement.BorderWidth > 0)
                {
                    var borderWidthInPixels = (int)Context.ToPixels(ExtendedElement.BorderWidth);
                    SetPadding(paddingLeft + borderWidthInPixels, paddingTop + borderWidthInPixels, paddingRight + borderWidthInPixels, paddingBottom + borderWidthInPixels);

                    var background = new GradientDrawable();
                    background.SetShape(ShapeType.Rectangle);
                    background.SetColor(Element.BackgroundColor.ToAndroid());

                    // BorderWidth can be above zero yet truncate to 0 pixels. For example, 0.4 at
                    // density 2 gives 0, and then the drawable has a fill but no stroke.
                    if (borderWidthInPixels > 0)
                        background.SetStroke(borderWidthInPixels, ExtendedElement.BorderColor.ToAndroid());

                    Background = background;
                }
                else
                {
                    SetPadding(paddingLeft, paddingTop, paddingRight, paddingBottom);
                    SetBackgroundColor(Element.BackgroundColor.ToAndroid());
                }
            }
        }

        /// <summary>
        /// Every background colour update goes through UpdateBackgroundDrawable. That method
        /// ignores the color argument and reads Element.BackgroundColor.
        /// </summary>
        protected override void UpdateBackgroundColor(Color? color = null)
        {
            UpdateBackgroundDrawable();
        }

        protected override GroupableItemsViewAdapter<GroupableItemsView, IGroupableItemsViewSource> CreateAdapter()
        {
            // Seeded with the current attachment state, since OnAttachedToWindow may already have
            // run when the adapter is created.
            return new ExtendedCollectionViewAdapter(ExtendedElement, null)
            {
                IsAttachedToWindow = _isAttached
            };
        }

        protected override void UpdateItemsSource()
        {
            // Runs after the base update so the callback receives the adapter the base leaves in
            // place.
            base.UpdateItemsSource();

            UpdateTouchHelper();
        }

        private void UpdateTouchHelper()
        {
            _itemTouchHelperCallback.SetAdapter((ExtendedCollectionViewAdapter)ItemsViewAdapter);
        }

        private void UpdateCanReorderItems()
        {
            // Skipped when called before an element is set, or after Dispose has cleared the
            // callback.
            if (_itemTouchHelperCallback != null && ExtendedElement != null)
            {
                _itemTouchHelperCallback.SetLongPressDragEnabled(ExtendedElement.CanReorderItems);
            }
        }

        protected override RecyclerView.LayoutManager SelectLayoutManager(IItemsLayout layoutSpecification)
        {
            if (layoutSpecification is GridAutoFitItemsLayout gridItemsLayout)
            {
                return CreateGridAutoLayout(gridItemsLayout);
            }

            return base.SelectLayoutManager(layoutSpecification);
        }

        protected override RecyclerView.ItemDecoration CreateSpacingDecoration(IItemsLayout itemsLayout)
        {
            // Every layout uses EqualSpacingItemDecoration in place of the base spacing
            // decoration.
            return new EqualSpacingItemDecoration(itemsLayout);
        }

        private GridAutofitLayoutManager CreateGridAutoLayout(GridAutoFitItemsLayout gridItemsLayout)
        {
            // The column width passed is item width plus horizontal spacing in pixels. For
            // example, width 100 and spacing 8 at density 2 give 216.
            GridAutofitLayoutManager layoutManager = new GridAutofitLayoutManager(
                Context,
                Context.ToPixels(gridItemsLayout.ItemWidth + gridItemsLayout.HorizontalItemSpacing),
                gridItemsLayout.Orientation == ItemsLayoutOrientation.Vertical ? GridAutofitLayoutManager.Vertical : GridAutofitLayoutManager.Horizontal,
                false);

            // Wraps the layout's SpanSizeLookup so it can be set on the Android grid manager.
            layoutManager.SetSpanSizeLookup(new SpanSizeLookup(gridItemsLayout.SpanSizeLookup));

            return layoutManager;
        }
    }
}
