/*
 * Provides a base content control for pages. Each new instance copies the shared CustomResources
 * entries into its own resources. The static constructor sets type-wide defaults for style lookup,
 * tab stops, cycling keyboard navigation and focus scope. Many inherited layout, font and brush
 * properties are re-declared with new wrappers marked non-browsable, and these still store their
 * values in the inherited dependency properties.
 */
namespace AlveMex.Controls;

using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

public class PageBase : ContentControl
{
    /// <summary>
    /// Shared by every page. Fill it before pages are created, since it is read only in the
    /// constructor and later changes do not reach existing pages.
    /// </summary>
    public static Dictionary<string, object>? CustomResources;

    public static readonly DependencyProperty FontFamilyProperty;

    public PageBase()
    {
        if (CustomResources is not null)
        {
            // Entries are assigned by key, so a key already present in this page's resources is
            // overwritten. A null dictionary skips the copy.
            foreach (var kvp in CustomResources)
            {
                Resources[kvp.Key] = kvp.Value;
            }
        }
    }

    public string FontFamily
    {
        get => (string)GetValue(FontFamilyProperty);
        set => SetValue(FontFamilyProperty, value);
    }

    static PageBase()
    {
        // This is a distinct string property owned by PageBase, separate from the font family
        // property that ContentControl inherits, so setting it changes rendering only where a
        // style or template uses it.
        FontFamilyProperty = DependencyProperty.Register(nameof(FontFamily), typeof(string), typeof(PageBase));
        // Makes the theme look up a default style keyed by the PageBase type.
        FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PageBase), new FrameworkPropertyMetadata(typeof(PageBase)));
        IsTabStopProperty.OverrideMetadata(typeof(PageBase), new FrameworkPropertyMetadata(PageSharedInstances.BoxedFalse));
        // Cycle wraps arrow, Tab and Ctrl+Tab navigation, so moving past the last focusable child
        // returns to the first instead of leaving the page.
        KeyboardNavigation.DirectionalNavigationProperty.OverrideMetadata(typeof(PageBase), new FrameworkPropertyMetadata(KeyboardNavigationMode.Cycle));
        KeyboardNavigation.TabNavigationProperty.OverrideMetadata(typeof(PageBase), new FrameworkPropertyMetadata(KeyboardNavigationMode.Cycle));
        KeyboardNavigation.ControlTabNavigationProperty.OverrideMetadata(typeof(PageBase), new FrameworkPropertyMetadata(KeyboardNavigationMode.Cycle));
        // Sets the type-wide IsFocusScope default from PageSharedInstances.BoxedTrue, as IsTabStop
        // above takes BoxedFalse. These defaults apply to every PageBase unless an instance sets
        // its own value.
        FocusManager.IsFocusScopeProperty.OverrideMetadata(typeof(PageBase), new FrameworkPropertyMetadata(PageSharedInstances.BoxedTrue));
    }

    /// <summary>
    /// Each new wrapper hides the inherited property from designers and property grids through
    /// Browsable(false). It still reads and writes the same inherited dependency property, so XAML,
    /// styles and bindings keep working.
    /// </summary>
    [Browsable(false)]
    public new double Opacity
    {
        get => (double)GetValue(OpacityProperty);
        set => SetValue(OpacityProperty, value);
    }

    [Browsable(false)]
    public new double Height
    {
        get => (double)GetValue(HeightProperty);
        set => SetValue(HeightProperty, value);
    }

    [Browsable(false)]
    public new double Width
    {
        get => (double)GetValue(WidthProperty);
        set => SetValue(WidthProperty, value);
    }

    [Browsable(false)]
    public new Thickness Margin
    {
        get => (Thickness)GetValue(MarginProperty);
        set => SetValue(MarginProperty, value);
    }

    [Browsable(false)]
    public new HorizontalAlignment HorizontalAlignment
    {
        get => (HorizontalAlignment)GetValue(HorizontalAlignmentProperty);
        set => SetValue(HorizontalAlignmentProperty, value);
    }

    [Browsable(false)]
    public new VerticalAlignment VerticalAlignment
    {
        get => (VerticalAlignment)GetValue(VerticalAlignmentProperty);
        set => SetValue(VerticalAlignmentProperty, value);
    }

    [Browsable(false)]
    public new HorizontalAlignment HorizontalContentAlignment
    {
        get => (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty);
        set => SetValue(HorizontalContentAlignmentProperty, value);
    }

    [Browsable(false)]
    public new VerticalAlignment VerticalContentAlignment
    {
        get => (VerticalAlignment)GetValue(VerticalContentAlignmentProperty);
        set => SetValue(VerticalContentAlignmentProperty, value);
    }

    [Browsable(false)]
    public new bool IsEnabled
    {
        get => (bool)GetValue(IsEnabledProperty);
        set => SetValue(IsEnabledProperty, value);
    }

    [Browsable(false)]
    public new bool IsHitTestVisible
    {
        get => (bool)GetValue(IsHitTestVisibleProperty);
        set => SetValue(IsHitTestVisibleProperty, value);
    }

    [Browsable(false)]
    public new Brush? Background
    {
        get => (Brush?)GetValue(BackgroundProperty);
        set => SetValue(BackgroundProperty, value);
    }

    [Browsable(false)]
    public new Brush? Foreground
    {
        // Unlike Background, this getter casts to non-nullable Brush, though a stored null still
        // comes back as null.
        get => (Brush)GetValue(ForegroundProperty);
        set => SetValue(ForegroundProperty, value);
    }

    [Browsable(false)]
    public new double FontSize
    {
        get => (double)GetValue(FontSizeProperty);
        set => SetValue(FontSizeProperty, value);
    }

    [Browsable(false)]
    public new FontWeight FontWeight
    {
        get => (FontWeight)GetValue(FontWeightProperty);
        set => SetValue(FontWeightProperty, value);
    }

    [Browsable(false)]
    public new FontStyle FontStyle
    {
        get => (FontStyle)GetValue(FontStyleProperty);
        set => SetValue(FontStyleProperty, value);
    }

    [Browsable(false)]
    public new Thickness BorderThickness
    {
        get => (Thickness)GetValue(BorderThicknessProperty);
        set => SetValue(BorderThicknessProperty, value);
    }
}
