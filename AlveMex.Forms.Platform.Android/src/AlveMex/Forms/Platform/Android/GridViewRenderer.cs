/*
 * Renders an Extended GridView selector as an Android GridView whose items come from a
 * ListItemAdapter over ItemsSource. On attach it creates the grid with column count and stretch
 * mode, sets single choice, subscribes to item clicks and scrolling, then applies spacing and
 * builds the adapter. Selection flows both ways: a click writes SelectedIndex through
 * SetValueFromRenderer, and _ignoreIndexChangeForThis swallows the UpdateSelection call that this
 * write triggers for the same index. Scroll positions are forwarded to the element, and
 * GetDesiredSize derives a size from item count, item size and spacing.
 */
using System;
using AlveMex.Views;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using AbsListView = Android.Widget.AbsListView;
using GridView = Android.Widget.GridView;

namespace AlveMex.Forms.Platform.Android
{
    public class GridViewRenderer : SelectorRenderer<Xamarin.Forms.Extended.GridView, AbsListView>
    {
        /// <summary>
        /// The adapter is owned here and disposed whenever it is replaced or the element changes.
        /// </summary>
        private ListItemAdapter _adapter;
        /// <summary>
        /// Holds the index just clicked, so the selection update echoed back for that index is
        /// skipped once and then cleared.
        /// </summary>
        private int? _ignoreIndexChangeForThis;

        public GridViewRenderer(global::Android.Content.Context context) : base(context)
        {
        }

        public override SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint)
        {
            Measure(widthConstraint, heightConstraint);
            var selectorItems = Element?.ItemsSource;
            if (Element != null && selectorItems != null && selectorItems.Count > 0)
            {
                float itemHeight = Context.ToPixels(Element.ItemHeight);
                float itemWidth = Context.ToPixels(Element.ItemWidth);
                float vSpacing = Context.ToPixels(Element.VerticalSpacing);
                float hSpacing = Context.ToPixels(Element.HorizontalSpacing);
                var width = MeasuredWidth;
                var itemCount = selectorItems.Count;

                // A single column sums item height plus vertical spacing per item. For example, 5
                // items of 40 px with 8 px spacing give 240 px, and a NaN item width reports -1.
                if (Element.Columns == 1) // vertical list
                {
                    var size = (itemHeight + vSpacing) * itemCount;
                    return new SizeRequest(new Size(double.IsNaN(itemWidth) ? -1 : itemWidth, size), Size.Zero);
                }

                // calculate column data
                var itemsPerRow = 1;
                double columnWidth;
                if (Element.Columns > 0)
                {
                    itemsPerRow = Element.Columns;
                    // Fixed columns split the measured width after the gaps. For example, width
                    // 1000 with 3 columns and 20 px spacing gives (1000 - 40) / 3 = 320.
                    columnWidth = (width - (itemsPerRow - 1) * hSpacing) / itemsPerRow;
                }
                else
                {
                    // For zero or negative Columns, as many items as fit are placed per row,
                    // capped at the item count and at least 1. For example, (1000 + 20) / (300 +
                    // 20) = 3.18, which truncates to 3.
                    itemsPerRow = Math.Min((int)((width + hSpacing) / (itemWidth + hSpacing)), itemCount);
                    if (itemsPerRow <= 0) itemsPerRow = 1;
                    columnWidth = itemWidth;
                }

                // calculate rows
                var rows = (itemCount / itemsPerRow) + (itemCount % itemsPerRow > 0 ? 1 : 0);

                // calculate total height
                var totalWidth = (columnWidth * itemsPerRow) + ((itemsPerRow - 1) * hSpacing);
                // Spacing falls only between rows, so 4 rows use 3 vertical gaps.
                var totalHeight = ((itemHeight * rows) + ((rows - 1) * vSpacing));

                return new SizeRequest(new Size(totalWidth, totalHeight), Size.Zero);
            }

            // A null or empty item source requests no space.
            return new SizeRequest(Size.Zero, Size.Zero);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Extended.GridView> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement != null && _adapter != null)
            {
                _adapter.Dispose();
                _adapter = null;
            }

            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    var gridView = new GridView(Context);
                    // Zero or positive column counts stretch columns to fill the width. Negative
                    // counts use a fixed column width set in UpdateGridLayout; Android's auto-fit
                    // constant is -1.
                    gridView.StretchMode = (e.NewElement.Columns >= 0) ? global::Android.Widget.StretchMode.ColumnWidth : global::Android.Widget.StretchMode.NoStretch;
                    gridView.SetNumColumns(e.NewElement.Columns);
                    SetNativeControl(gridView);
                }

                Control.SetPadding(0, 0, 0, 0);
                // Single choice lets SetItemChecked in UpdateSelection mark exactly one item.
                Control.ChoiceMode = global::Android.Widget.ChoiceMode.Single;
                Control.ItemClick += OnItemClicked;
                Control.Scroll += NativeControl_Scroll;

                UpdateGridLayout();
                UpdateItemsSource();
            }
        }

        private void NativeControl_Scroll(object sender, global::Android.Widget.AbsListView.ScrollEventArgs e)
        {
            if (Element != null && e != null)
            {
                Element.SendScroll(new Xamarin.Forms.Extended.ScrollEventArgs(e.FirstVisibleItem, e.VisibleItemCount, e.TotalItemCount));
            }
        }

        private void UpdateGridLayout()
        {
            if (Control is GridView gridView && Element != null)
            {
                gridView.SetHorizontalSpacing(GetPixels(Element.HorizontalSpacing));
                gridView.SetVerticalSpacing(GetPixels(Element.VerticalSpacing));

                // Column width is set only when columns are not stretched; in stretch mode the
                // grid sizes the columns itself.
                if (Element.Columns < 0)
                {
                    gridView.SetColumnWidth(GetPixels(Element.ItemWidth));
                }
            }
        }

        /// <summary>
        /// Rounds instead of truncating. For example, 9 units at density 1.75 is 15.75 px, which
        /// gives 16, whereas a cast would give 15.
        /// </summary>
        private int GetPixels(double size)
        {
            return (int)Math.Round(Context.ToPixels(size));
        }

        protected override void UpdateItemsSource()
        {
            // The adapter is detached before disposal so the control never holds a disposed
            // adapter.
            Control.Adapter = null;
            if (_adapter != null)
            {
                _adapter.Dispose();
                _adapter = null;
            }

            if (Element != null && Element.ItemsSource != null)
            {
                var itemHeight = GetPixels(Element.ItemHeight);
                // NaN item width is passed as -1 to the adapter.
                var itemWidth = double.IsNaN(Element.ItemWidth) ? -1 : GetPixels(Element.ItemWidth);

                _adapter = new ListItemAdapter(Context, Element, Element.ItemsSource, itemWidth, itemHeight, false);

                Control.Adapter = _adapter;
                // The selection is reapplied because the new adapter starts with nothing checked.
                UpdateSelection();
            }
        }

        protected override void UpdateSelection()
        {
            if (Element != null)
            {
                // This matches only the index written by OnItemClicked; the native control already
                // shows it, so re-selecting is skipped.
                if (_ignoreIndexChangeForThis == Element.SelectedIndex)
                {
                    _ignoreIndexChangeForThis = null;
                    return;
                }

                Control.SetSelection(Element.SelectedIndex);
                Control.SetItemChecked(Element.SelectedIndex, true);
            }
        }

        protected void OnItemClicked(object sender, global::Android.Widget.AdapterView.ItemClickEventArgs e)
        {
            if (Element != null && _adapter != null)
            {
                // The index must be stored before the property is set, because setting it calls
                // UpdateSelection through OnElementPropertyChanged.
                _ignoreIndexChangeForThis = e.Position;
                _adapter.SelectedView = e.View as ListItemView;
                ((IElementController)Element).SetValueFromRenderer(Selector.SelectedIndexProperty, e.Position);
            }
        }
    }
}
