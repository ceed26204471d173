using Xamarin.Forms;
using AlveMex.App;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Extended;
using AlveMex.Data;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace AlveMex.App
{
/// <summary>
/// Attached page settings. Each getter walks up the Parent chain until a page has its own value, so
/// a child page takes its parent's setting unless it sets one.
/// </summary>
internal static class PageAttachedProperties
{
    public static readonly BindableProperty ControllerProperty = BindableProperty.Create("Controller", typeof(PageController), typeof(PageAttachedProperties), null, BindingMode.OneWay, null, null);
    public static readonly BindableProperty IsShownProperty = BindableProperty.Create("IsShown", typeof(bool), typeof(PageAttachedProperties), false, BindingMode.OneWay, null, null);
    public static readonly BindableProperty BackgroundImageProperty = BindableProperty.Create("BackgroundImage", typeof(string), typeof(PageAttachedProperties), null, BindingMode.OneWay, null, OnBackgroundImageChanged);
    /// <summary>
    /// The bool? defaults to null, meaning "not set here, inherit". Setting null back restores
    /// inheritance. A set false overrides a parent's true.
    /// </summary>
    public static readonly BindableProperty IsAppBarVisibleProperty = BindableProperty.Create("IsAppBarVisible", typeof(bool?), typeof(PageAttachedProperties), null, BindingMode.OneWay, null, OnAppBarVisibilityChanged);
    public static readonly BindableProperty IsSafeAreaEnabledProperty = BindableProperty.Create("IsSafeAreaEnabled", typeof(bool?), typeof(PageAttachedProperties), null, BindingMode.OneWay, null, OnSafeAreaEnabledChanged);
    public static readonly BindableProperty IsStatusBarVisibleProperty = BindableProperty.Create("IsStatusBarVisible", typeof(bool?), typeof(PageAttachedProperties), null, BindingMode.OneWay, null, OnStatusBarVisibilityChanged);
    public static readonly BindableProperty IsNavigationBarVisibleProperty = BindableProperty.Create("IsNavigationBarVisible", typeof(bool?), typeof(PageAttachedProperties), null, BindingMode.OneWay, null, OnNavigationBarVisibilityChanged);

    /// <summary>
    /// The refresh is app-wide, not per page, because child pages may inherit this value.
    /// </summary>
    public static void OnBackgroundImageChanged(BindableObject bindable, object oldValue, object newValue)
    {
        AlveMex.App.App.Current.Manager.UpdateBackgroundImage();
    }

    public static string GetActualBackgroundImage(Xamarin.Forms.Page page)
    {
        if (page == null)
            return null;
        var image = (string)page.GetValue(BackgroundImageProperty);
        // An empty string counts as unset and falls through to the parent, so "" cannot clear an
        // inherited image.
        if (!string.IsNullOrEmpty(image))
            return image;
        // A parent that is not a Page, or no parent, ends the walk and returns null.
        return GetActualBackgroundImage(page.Parent as Xamarin.Forms.Page);
    }

    public static void SetIsAppBarVisible(this Xamarin.Forms.Page page, bool value)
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

    public static bool GetActualIsAppBarVisible(Xamarin.Forms.Page page)
    {
        if (page == null)
            return true;
        var isVisible = (bool?)page.GetValue(IsAppBarVisibleProperty);
        if (isVisible != null)
            return (bool)isVisible;
        return GetActualIsAppBarVisible(page.Parent as Xamarin.Forms.Page);
    }

    public static void OnSafeAreaEnabledChanged(BindableObject bindable, object oldValue, object newValue)
    {
        AlveMex.App.App.Current.Manager.UpdateSafeAreaEnabled();
    }

    public static bool GetActualIsSafeAreaEnabled(Xamarin.Forms.Page page)
    {
        if (page == null)
            return true;
        var isEnabled = (bool?)page.GetValue(IsSafeAreaEnabledProperty);
        if (isEnabled != null)
            return (bool)isEnabled;
        return GetActualIsSafeAreaEnabled(page.Parent as Xamarin.Forms.Page);
    }

    public static void OnStatusBarVisibilityChanged(BindableObject bindable, object oldValue, object newValue)
    {
        AlveMex.App.App.Current.Manager.UpdateStatusBarVisibility();
    }

    public static bool GetActualIsStatusBarVisible(Xamarin.Forms.Page page)
    {
        if (page == null)
            return true;
        var isVisible = (bool?)page.GetValue(IsStatusBarVisibleProperty);
        if (isVisible != null)
            return (bool)isVisible;
        return GetActualIsStatusBarVisible(page.Parent as Xamarin.Forms.Page);
    }

    public static void OnNavigationBarVisibilityChanged(BindableObject bindable, object oldValue, object newValue)
    {
        AlveMex.App.App.Current.Manager.UpdateNavigationBarVisibility();
    }

    public static bool GetActualIsNavigationBarVisible(Xamarin.Forms.Page page)
    {
        if (page == null)
            return true;
        var isVisible = (bool?)page.GetValue(IsNavigationBarVisibleProperty);
        if (isVisible != null)
            return (bool)isVisible;
        return GetActualIsNavigationBarVisible(page.Parent as Xamarin.Forms.Page);
    }
}
}
