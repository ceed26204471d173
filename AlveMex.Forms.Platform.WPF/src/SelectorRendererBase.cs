/*
 * Base renderer that shows a Xamarin.Forms.Extended Selector through a WPF Selector.
 * ApplyAppearance copies the element's colours, font and border onto the control and builds two
 * item styles, one for normal items and one for the selected item. Containers get the matching
 * style when they are prepared and are restyled when the selection changes. Selection flows both
 * ways: the element's index is pushed to the control, and control changes are written back to
 * SelectedIndex. Layout updates from the inner scroll viewer refresh the scroll bar margin at once
 * the first time and through a restartable timer after that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using AlveMex.Controls.WPF;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Platform.WPF;
using FormsPage = Xamarin.Forms.Page;

internal abstract partial class SelectorRendererBase : ViewRenderer<Xamarin.Forms.Extended.Selector, System.Windows.Controls.Primitives.Selector>
{
    /// <summary>
    /// Item padding reached through Get/SetItemPadding; GetDefaultAppearances uses it as each
    /// item's margin, so set it before ApplyAppearance.
    /// </summary>
    Thickness _scrollBarMargin;
    /// <summary>
    /// Style snapshots for normal and selected items, rebuilt only when ApplyAppearance runs.
    /// </summary>
    ElementStyle _defaultAppearances;
    ElementStyle _selectedAppearances;
    ScrollViewer _scrollViewer;
    /// <summary>
    /// False until the first handled layout update after ItemsSource is set; SetItemsSource resets
    /// it so the next update acts immediately.
    /// </summary>
    bool _sizeChanged;
    DispatcherTimer _scrollBarMarginTimer;
    IDisposable _sizeChangeEvent;

    protected abstract double GetItemWidth();

    protected abstract double GetItemSpacing();

    public SelectorRendererBase()
    {
        SetItemPadding(new Thickness(0));
    }

    protected Thickness GetItemPadding()
    {
        return _scrollBarMargin;
    }

    protected void SetItemPadding(Thickness padding)
    {
        _scrollBarMargin = padding;
    }

    protected override void Dispose(bool disposing)
    {
        // Handlers are detached and backgrounds reset for the control and each item container
        // before base disposal.
        if (_scrollBarMarginTimer != null)
        {
            _scrollBarMarginTimer.Tick -= ScrollBarMarginTimerTick;
        }

        if (_scrollViewer != null)
        {
            _scrollViewer.LayoutUpdated -= OnSizeChanged;
        }

        if (Control != null)
        {
            Control.SelectionChanged -= OnControlSelectionChanged;
            SetBackground(Control);
            if (Control.Items != null)
            {
                foreach (var item in Control.Items)
                {
                    var listBoxItem = Control.GetContainerFromItem(item) as System.Windows.Controls.Control;
                    SetBackground(listBoxItem);
                }
            }
        }

        base.Dispose(disposing);
    }

    protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Extended.Selector> e)
    {
        base.OnElementChanged(e);
    }

    protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        base.OnElementPropertyChanged(sender, e);
        if (e.PropertyName == Xamarin.Forms.Extended.Selector.SelectedIndexProperty.PropertyName)
        {
            SetSelectedIndex();
        }
        else if (e.PropertyName == Xamarin.Forms.Extended.Selector.ItemsSourceProperty.PropertyName)
        {
            SetItemsSource();
        }
        else if (e.PropertyName == Xamarin.Forms.Extended.Selector.ForegroundColorProperty.PropertyName)
        {
            if (Control != null && Element != null)
            {
                Control.Foreground = Element.ForegroundColor.ToBrush();
            }
        }
    }

    protected virtual void ApplyAppearance()
    {
        // Needs both Control and Element to be set. It ends by assigning the items source, which
        // also applies the selected index.
        Control.ItemTemplate = TemplateFactory.CreateDataTemplate();
        _defaultAppearances = GetDefaultAppearances(Element.ItemAppearance);
        _selectedAppearances = GetDefaultAppearances(Element.SelectedItemAppearance);

        Control.Background = Element.BackgroundColor.ToBrush();
        Control.Foreground = Element.ForegroundColor.ToBrush();
        Control.FontSize = Element.FontSize;
        Control.FontStyle = Element.FontStyle.ToWindowsFontStyle();
        Control.FontWeight = Element.FontWeight.ToWindowsFontWeight();
        Control.BorderBrush = Element.BorderColor.ToBrush();

        // A negative border width is treated as no border.
        if (Element.BorderWidth >= 0)
        {
            Control.BorderThickness = new Thickness(Element.BorderWidth);
        }
        else
        {
            Control.BorderThickness = new Thickness(0);
        }

        SetItemsSource();
    }

    void SetItemsSource()
    {
        // The handler is off while the source is swapped and the index is reset to -1, so those
        // changes are not written back to the element; the element's own index is applied
        // afterwards.
        Control.SelectionChanged -= OnControlSelectionChanged;
        Control.ItemsSource = Element.ItemsSource;
        Control.SelectedIndex = -1;
        Control.SelectionChanged += OnControlSelectionChanged;
        _sizeChanged = false;
        SetSelectedIndex();
    }

    void ScrollBarMarginTimerTick(object sender, object e)
    {
        // One-shot: the timer is stopped on its first tick, so it fires once per burst.
        _scrollBarMarginTimer.Stop();
        UpdateScrollBarControl();
    }

    /// <summary>
    /// Adapts the dependency-property event signature to the shared handler below.
    /// </summary>
    void OnSizeChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        OnSizeChanged(sender, (object)e);
    }

    void OnSizeChanged(object sender, object e)
    {
        // Updates that arrive before the renderer is loaded are ignored.
        if (!IsLoaded)
        {
            return;
        }

        // Later updates restart the timer, so a burst of layout passes causes one refresh after it
        // settles; the timer must exist by the second update.
        if (_sizeChanged)
        {
            _scrollBarMarginTimer.Stop();
            _scrollBarMarginTimer.Start();
        }
        else
        {
            UpdateScrollBarControl();
            _sizeChanged = true;
        }
    }

    protected void OnLoaded(object sender, RoutedEventArgs e)
    {
        // The scroll viewer is searched for only until one has been found.
        if (_scrollViewer == null)
        {
            FindScrollViewer();
        }
    }

    protected void OnAttached(object sender, RoutedEventArgs e)
    {
        if (_scrollViewer == null)
        {
            FindScrollViewer();
        }
    }

    protected void ApplyContainerStyle(DependencyObject element, object item)
    {
        if (Control != null)
        {
            var listBoxItem = (ListBoxItem)element;
            // The item equal to the control's SelectedItem gets the selected style, and every
            // other item gets the normal one.
            var appearances = _defaultAppearances;
            if (Control.SelectedItem == item)
            {
                appearances = _selectedAppearances;
            }
            listBoxItem.Background = appearances.GetBackground();
            listBoxItem.Foreground = appearances.Foreground;
            listBoxItem.FontFamily = appearances.FontFamily;
            listBoxItem.FontSize = appearances.FontSize;
            listBoxItem.FontStyle = appearances.GetFontStyle();
            listBoxItem.FontWeight = appearances.FontWeight;
            listBoxItem.Margin = appearances.GetMargin();
            listBoxItem.Height = appearances.GetHeight();
            listBoxItem.Padding = appearances.GetPadding();
            listBoxItem.HorizontalContentAlignment = appearances.GetHorizontalContentAlignment();
            listBoxItem.VerticalContentAlignment = appearances.VerticalContentAlignment;
            // A negative style width leaves the item's width to layout.
            if (appearances.GetWidth() >= 0)
            {
                listBoxItem.Width = appearances.GetWidth();
            }
        }
    }

    void OnControlSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Deselected items are restyled before newly selected ones, and then the control's index
        // is written back to the element.
        UpdateListBoxItems(e.RemovedItems, _defaultAppearances);
        UpdateListBoxItems(e.AddedItems, _selectedAppearances);
        ((Xamarin.Forms.IElementController)Element).SetValueFromRenderer(Xamarin.Forms.Extended.Selector.SelectedIndexProperty, Control.SelectedIndex);
    }

    void UpdateListBoxItems(IEnumerable items, ElementStyle appearances)
    {
        foreach (var item in items)
        {
            var itemConrol = (ContentControl)Control.GetContainerFromItem(item);
            // Items without a generated container are skipped. Only brush and font settings change
            // here, not size or margin.
            if (itemConrol != null)
            {
                itemConrol.Background = appearances.GetBackground();
                itemConrol.Foreground = appearances.Foreground;
                itemConrol.FontFamily = appearances.FontFamily;
                itemConrol.FontSize = appearances.FontSize;
                itemConrol.FontStyle = appearances.GetFontStyle();
                itemConrol.FontWeight = appearances.FontWeight;
            }
        }
    }

    void SetSelectedIndex()
    {
        // Indexes at or past the item count are ignored and keep the current selection; with 3
        // items, index 3 is dropped. Lower values, including -1, are passed on.
        if (Element.SelectedIndex < Control.Items.Count)
        {
            Control.SelectedIndex = Element.SelectedIndex;
        }
    }

    ElementStyle GetDefaultAppearances(ExtendedAppearance appearance)
    {
        var appearances = new ElementStyle();
        appearances.SetBackground(appearance.BackgroundColor.ToBrush());
        appearances.Foreground = appearance.ForegroundColor.ToBrush();
        appearances.FontSize = appearance.FontSize;
        appearances.SetFontStyle(appearance.FontStyle.ToWindowsFontStyle());
        appearances.FontWeight = appearance.FontWeight.ToWindowsFontWeight();
        // An empty font family falls back to the control's font.
        appearances.FontFamily = !string.IsNullOrEmpty(appearance.FontFamily) ? new System.Windows.Media.FontFamily(appearance.FontFamily) : Control.FontFamily;
        appearances.SetMargin(GetItemPadding());
        appearances.SetMinHeight(GetItemWidth());
        appearances.SetMaxHeight(Element.ItemHeight);
        appearances.SetPadding(Element.ItemPadding.ToWindows());
        appearances.SetHorizontalContentAlignment(Element.HorizontalContentAlignment.ToHorizontalAlignment());
        appearances.VerticalContentAlignment = Element.VerticalContentAlignment.ToVerticalAlignment();
        return appearances;
    }

    /// <summary>
    /// Depth-first, pre-order walk of the visual tree that yields every descendant of type T and
    /// keeps descending below matches.
    /// </summary>
    static IEnumerable<T> GetChildren<T>(DependencyObject dependencyObject) where T : DependencyObject
    {
        var childrenCount = VisualTreeHelper.GetChildrenCount(dependencyObject);
        for (var i = 0; i < childrenCount; ++i)
        {
            var child = VisualTreeHelper.GetChild(dependencyObject, i);
            if (child != null)
            {
                if (child is T)
                    yield return (child as T);

                foreach (var nextLevel in GetChildren<T>(child))
                    yield return nextLevel;
            }
        }
    }
}
