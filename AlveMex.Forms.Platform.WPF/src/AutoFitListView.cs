/*
 * Shows items in a grid of fixed-size cells described by a GridAutoFitItemsLayout. The constructor
 * turns the layout's spacing and item size into text for the container style and the items panel.
 * Each container is later widened to cover as many columns as the layout's span lookup gives for
 * its index.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using AlveMex.Forms.Platform.WPF;
using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;

internal sealed class AutoFitListView : FormsListViewBase
{
    readonly GridAutoFitItemsLayout _gridAutoFitItemsLayout;

    public AutoFitListView(GridAutoFitItemsLayout itemsLayout)
    {
        _gridAutoFitItemsLayout = itemsLayout;

        // Half the spacing goes on each side, so neighbouring items end up a full spacing apart; a
        // spacing of 10 gives a margin of 5 per side. The format forces a period as decimal
        // separator whatever the culture.
        var horizontalWidth = (_gridAutoFitItemsLayout.HorizontalItemSpacing / 2.0).ToString(new NumberFormatInfo { NumberDecimalSeparator = "." });
        var verticalHeight = (_gridAutoFitItemsLayout.VerticalItemSpacing / 2.0).ToString(new NumberFormatInfo { NumberDecimalSeparator = "." });
        var margin = $"{horizontalWidth},{verticalHeight},{horizontalWidth},{verticalHeight}";

        var width = (_gridAutoFitItemsLayout.ItemWidth + _gridAutoFitItemsLayout.HorizontalItemSpacing).ToString(new NumberFormatInfo {NumberDecimalSeparator = "."});
        var height = (_gridAutoFitItemsLayout.ItemHeight + _gridAutoFitItemsLayout.VerticalItemSpacing).ToString(new NumberFormatInfo {NumberDecimalSeparator = "."});

        ItemContainerStyle = ResourceTemplates.LoadStyle(margin);
        ItemsPanel = ResourceTemplates.LoadItemsPanel(LayoutExtensions.ToWindowsOrientation(_gridAutoFitItemsLayout.Orientation), width, height);
    }

    public GridAutoFitItemsLayout GetLayout() => _gridAutoFitItemsLayout;
    
    protected override void PrepareContainerForItemOverride(System.Windows.DependencyObject element, object item)
    {
        // Any failure while sizing is swallowed, so the base preparation still runs.
        try
        {
            if (element is System.Windows.FrameworkElement fe)
            {
                var index = Items.IndexOf(item);

                var columnSpan = GetLayout().SpanSizeLookup.GetColumnSpan(index);
                // A spanned cell also covers the gaps between its columns: width 100, spacing 10
                // and span 2 give 100*2 + 1*10 = 210.
                var width = GetLayout().ItemWidth * columnSpan + ((columnSpan - 1) * GetLayout().HorizontalItemSpacing);
                fe.Width = width;
            }
        }
        catch
        {
            //ignore
        }
        
        base.PrepareContainerForItemOverride(element, item);
    }
}
