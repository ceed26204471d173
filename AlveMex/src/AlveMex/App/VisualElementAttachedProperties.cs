using Xamarin.Forms;
using AlveMex.App.Views;

namespace AlveMex.App
{
internal static class VisualElementAttachedProperties
{
    public static readonly BindableProperty ActualIsVisibleProperty = BindableProperty.Create("ActualIsVisible", typeof(bool), typeof(VisualElementAttachedProperties), false, BindingMode.OneWay);

    private static bool IsParentVisible(this VisualElement element)
    {
        // An element with no visual parent counts as hidden, so detached elements report false.
        VisualElement parent = element?.Parent as VisualElement;
        if (parent == null)
            return false;
        // The walk stops at the nearest Page and uses that page's own visibility flag.
        if (parent is Page page)
            return (bool)page.GetValue(PageAttachedProperties.IsShownProperty);

        if (!parent.IsVisible)
            return false;
        return parent.IsParentVisible();
    }

    public static void UpdateActualIsVisible(this VisualElement element)
    {
        if (element is Page page)
            UpdateActualIsVisible(element, (bool)page.GetValue(PageAttachedProperties.IsShownProperty));
        else
            UpdateActualIsVisible(element, element.IsParentVisible());
    }

    public static void UpdateActualIsVisible(this VisualElement element, bool isVisibleParent)
    {
        if (element == null)
            return;

        // An element is visible only when its parent chain and its own IsVisible are both true.
        bool isVisible = isVisibleParent && element.IsVisible;
        element.SetValue(ActualIsVisibleProperty, isVisible);
        // Tabbed pages skip their logical children. Their tabs are reached through BarItems below,
        // which keeps them from being visited twice.
        if (!(element is TabbedPage))
            foreach (Element child in element.LogicalChildren)
                UpdateActualIsVisible(child as VisualElement, isVisible);
        if (element is TabbedPage tabPage)
            foreach (VisualElement tab in tabPage.Children)
                UpdateActualIsVisible(tab, isVisible);

    }
}
}
