using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

/// <summary>
/// The rest of SelectorRendererBase: the scroll viewer watch and the item sizes.
/// </summary>
internal abstract partial class SelectorRendererBase
{
    /// <summary>
    /// Finds the list's scroll viewer once it is in the tree and watches its layout; bursts of
    /// layout changes are folded by the timer.
    /// </summary>
    void FindScrollViewer()
    {
        _scrollViewer = GetChildren<ScrollViewer>(Control).FirstOrDefault();
        if (_scrollViewer == null)
            return;

        _scrollBarMarginTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };
        _scrollBarMarginTimer.Tick += ScrollBarMarginTimerTick;
        _scrollViewer.LayoutUpdated += OnSizeChanged;
    }

    void UpdateScrollBarControl()
    {
        UpdateItemSizes();
    }

    /// <summary>
    /// Each item container gets the item width less its own margin; before layout there is no width
    /// and nothing changes.
    /// </summary>
    protected void UpdateItemSizes()
    {
        var padding = GetItemPadding();
        var width = GetItemSpacing() - padding.Left - padding.Right;
        if (Control == null || !(width > 0))
            return;

        foreach (var item in Control.Items)
        {
            if (Control.GetContainerFromItem(item) is FrameworkElement container)
                container.Width = width;
        }
    }

    /// <summary>
    /// Gives the control back its own background; a null control is skipped.
    /// </summary>
    static void SetBackground(System.Windows.Controls.Control control)
    {
        control?.ClearValue(System.Windows.Controls.Control.BackgroundProperty);
    }
}
