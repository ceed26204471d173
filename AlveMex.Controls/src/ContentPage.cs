/*
 * Declares a page type whose title, background image, bar visibility and safe-area settings are
 * dependency properties, so XAML can set, style or bind them. Each page also carries its own
 * triggers and its own primary and secondary lists of app-bar commands. The four BarVisible
 * settings default to Inherit.
 */
namespace AlveMex.Controls;

using AlveMex.Controls.WPF;
using System.Windows;
using System.Collections.ObjectModel;
using BarVisible = AlveMex.Data.BarVisible;

public class ContentPage : Page
{
    public ContentPage() { }

    /// <summary>
    /// Each registered name matches its wrapper property, which XAML and bindings rely on. Title
    /// and BackgroundImage are given no metadata, so they start as null.
    /// </summary>
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register($"{nameof(Title)}", typeof(string), typeof(ContentPage));
    public static readonly DependencyProperty BackgroundImageProperty = DependencyProperty.Register($"{nameof(BackgroundImage)}", typeof(string), typeof(ContentPage));
    /// <summary>
    /// A page that never sets this value reads Inherit, not a visible or hidden value.
    /// </summary>
    public static readonly DependencyProperty IsAppBarVisibleProperty = DependencyProperty.Register($"{nameof(IsAppBarVisible)}", typeof(BarVisible), typeof(ContentPage), new PropertyMetadata(BarVisible.Inherit));
    public static readonly DependencyProperty IsStatusBarVisibleProperty = DependencyProperty.Register($"{nameof(IsStatusBarVisible)}", typeof(BarVisible), typeof(ContentPage), new PropertyMetadata(BarVisible.Inherit));
    public static readonly DependencyProperty IsNavigationBarVisibleProperty = DependencyProperty.Register($"{nameof(IsNavigationBarVisible)}", typeof(BarVisible), typeof(ContentPage), new PropertyMetadata(BarVisible.Inherit));
    /// <summary>
    /// Safe-area handling uses the same BarVisible type and Inherit default as the three bar flags
    /// above.
    /// </summary>
    public static readonly DependencyProperty IsSafeAreaEnabledProperty = DependencyProperty.Register($"{nameof(IsSafeAreaEnabled)}", typeof(BarVisible), typeof(ContentPage), new PropertyMetadata(BarVisible.Inherit));

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public string BackgroundImage
    {
        get => (string)GetValue(BackgroundImageProperty);
        set => SetValue(BackgroundImageProperty, value);
    }

    public BarVisible IsAppBarVisible
    {
        get => (BarVisible)GetValue(IsAppBarVisibleProperty);
        set => SetValue(IsAppBarVisibleProperty, value);
    }

    public BarVisible IsStatusBarVisible
    {
        get => (BarVisible)GetValue(IsStatusBarVisibleProperty);
        set => SetValue(IsStatusBarVisibleProperty, value);
    }

    public BarVisible IsNavigationBarVisible
    {
        get => (BarVisible)GetValue(IsNavigationBarVisibleProperty);
        set => SetValue(IsNavigationBarVisibleProperty, value);
    }

    public BarVisible IsSafeAreaEnabled
    {
        get => (BarVisible)GetValue(IsSafeAreaEnabledProperty);
        set => SetValue(IsSafeAreaEnabledProperty, value);
    }
    public TriggersCollection Triggers { get; set; } = new TriggersCollection();
    /// <summary>
    /// Both command lists are observable, so code listening to CollectionChanged sees buttons added
    /// or removed after the page is built. Each page gets its own lists.
    /// </summary>
    public ObservableCollection<AppBarButton> PrimaryCommands { get; set; } = new ObservableCollection<AppBarButton>();
    public ObservableCollection<AppBarButton> SecondaryCommands { get; set; } = new ObservableCollection<AppBarButton>();
}
