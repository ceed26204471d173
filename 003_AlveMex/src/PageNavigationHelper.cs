using Xamarin.Forms;
using AlveMex.App;
using System.Runtime.CompilerServices;
using AlveMex.Forms.Core;
using Xamarin.Forms.Extended;
using AlveMex.Data;

/// <summary>
/// Attached page settings. Each getter walks up the Parent chain until a page has its own value, so
/// a child page takes its parent's setting unless it sets one.
/// </summary>
internal sealed class PageNavigationHelper
{
    public static readonly BindableProperty ControllerProperty = BindableProperty.Create("Controller", typeof(PageController), typeof(PageNavigationHelper), null, BindingMode.OneWay, null, null);
    public static readonly BindableProperty IsShownProperty = BindableProperty.Create("IsShown", typeof(bool), typeof(PageNavigationHelper), false, BindingMode.OneWay, null, null);
    public static readonly BindableProperty BackgroundImageProperty = BindableProperty.Create("BackgroundImage", typeof(string), typeof(PageNavigationHelper), null, BindingMode.OneWay, null, OnBackgroundImageChanged);
    /// <summary>
    /// The bool? defaults to null, meaning "not set here, inherit". Setting null back restores
    /// inheritance. A set false overrides a parent's true.
    /// </summary>
    public static readonly BindableProperty IsAppBarVisibleProperty = BindableProperty.Create("IsAppBarVisible", typeof(bool?), typeof(PageNavigationHelper), null, BindingMode.OneWay, null, OnAppBarVisibilityChanged);
    public static readonly BindableProperty IsSafeAreaEnabledProperty = BindableProperty.Create("IsSafeAreaEnabled", typeof(bool?), typeof(PageNavigationHelper), null, BindingMode.OneWay, null, OnSafeAreaEnabledChanged);
    public static readonly BindableProperty IsStatusBarVisibleProperty = BindableProperty.Create("IsStatusBarVisible", typeof(bool?), typeof(PageNavigationHelper), null, BindingMode.OneWay, null, OnStatusBarVisibilityChanged);
    public static readonly BindableProperty IsNavigationBarVisibleProperty = BindableProperty.Create("IsNavigationBarVisible", typeof(bool?), typeof(PageNavigationHelper), null, BindingMode.OneWay, null, OnNavigationBarVisibilityChanged);

    /// <summary>
    /// The refresh is app-wide, not per page, because child pages may inherit this value.
    /// </summary>
    public static void OnBackgroundImageChanged(BindableObject bindable, object oldValue, object newValue)
    {
        AlveMex.App.App.Current.Manager.UpdateBackgroundImage();
    }

    public static string GetBackgroundImage(Xamarin.Forms.Page page)
    {
        if (page == null)
            return null;
        var image = (string)page.GetValue(BackgroundImageProperty);
        // An empty string counts as unset and falls through to the parent, so "" cannot clear an
        // inherited image.
        if (!string.IsNullOrEmpty(image))
            return image;
        // A parent that is not a Page, or no parent, ends the walk and returns null.
        return GetBackgroundImage(page.Parent as Xamarin.Forms.Page);
    }

    public static void SetIsAppBarVisible(Xamarin.Forms.Page page, bool value)
    {
        // This stores a definite value, so once it is called the page no longer inherits from its
        // parent.
        page.SetValue(IsAppBarVisibleProperty, value);
        // Also sets the NavigationPage flag so the Forms navigation bar follows the stored value.
        NavigationPage.SetHasNavigationBar(page, value);
    }

    public static void OnAppBarVisibilityChanged(BindableObject bindable, object oldValue, object newValue)
    {
        AlveMex.App.App.Current.Manager.UpdateAppBarVisibility();
    }

    public static bool GetIsAppBarVisible(Xamarin.Forms.Page page)
    {
        if (page == null)
            return true;
        var isVisible = (bool?)page.GetValue(IsAppBarVisibleProperty);
        if (isVisible != null)
            return (bool)isVisible;
        return GetIsAppBarVisible(page.Parent as Xamarin.Forms.Page);
    }

    public static void OnSafeAreaEnabledChanged(BindableObject bindable, object oldValue, object newValue)
    {
        AlveMex.App.App.Current.Manager.UpdateSafeAreaEnabled();
    }

    public static bool GetIsSafeAreaEnabled(Xamarin.Forms.Page page)
    {
        if (page == null)
            return true;
        var isEnabled = (bool?)page.GetValue(IsSafeAreaEnabledProperty);
        if (isEnabled != null)
            return (bool)isEnabled;
        return GetIsSafeAreaEnabled(page.Parent as Xamarin.Forms.Page);
    }

    public static void OnStatusBarVisibilityChanged(BindableObject bindable, object oldValue, object newValue)
    {
        AlveMex.App.App.Current.Manager.UpdateStatusBarVisibility();
    }

    public static bool GetIsStatusBarVisible(Xamarin.Forms.Page page)
    {
        if (page == null)
            return true;
        var isVisible = (bool?)page.GetValue(IsStatusBarVisibleProperty);
        if (isVisible != null)
            return (bool)isVisible;
        return GetIsStatusBarVisible(page.Parent as Xamarin.Forms.Page);
    }

    public static void OnNavigationBarVisibilityChanged(BindableObject bindable, object oldValue, object newValue)
    {
        AlveMex.App.App.Current.Manager.UpdateNavigationBarVisibility();
    }

    public static bool GetIsNavigationBarVisible(Xamarin.Forms.Page page)
    {
        if (page == null)
            return true;
        var isVisible = (bool?)page.GetValue(IsNavigationBarVisibleProperty);
        if (isVisible != null)
            return (bool)isVisible;
        return GetIsNavigationBarVisible(page.Parent as Xamarin.Forms.Page);
    }
}
