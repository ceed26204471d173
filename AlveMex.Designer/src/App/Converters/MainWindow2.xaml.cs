/*
 * Routes mouse and app-bar events from a WPF user control to the shared AppViewModel.Current and
 * the DesignerHost. Clicks on the top tabs, tab border and app bar clear keyboard focus, select
 * the root page object and close the navigation pane. Clicks on the navigation view or the menu
 * button select the navigation page instead. A primary command click selects the designer element
 * whose component is the event argument.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using AlveMex;
using AlveMex.Forms.Platform.WPF;

namespace App.Converters;

public sealed partial class MainWindow2 : UserControl
{
    public MainWindow2()
    {
        InitializeComponent();
    }

    public Control GetMobileDeviceControl()
    {
        return MobileDevice;
    }

    private void AppBar_MenuButtonClick(object sender, System.EventArgs e)
    {
        Keyboard.ClearFocus();
        AppViewModel.Current.SelectNavigationPage();
    }

    private void AppBar_PrimaryCommandClicked(object sender, object e)
    {
        var designSurface = DesignerHost.GetDesignSurface();
        // Each null-conditional step leaves designCtrl null when there is no surface, context or
        // root item, so the click then does nothing.
        var designCtrl =
            designSurface?.DesignContext?.RootItem?.AllSetProperties
                .Where(property => property.Name == "Controls")
                .FirstOrDefault();

        if (designCtrl != null)
        {
            foreach (var item in designCtrl.CollectionElements)
            {
                // Compares by reference against the event argument; every matching element is
                // passed to SelectItem in turn.
                if (item.Component == e)
                {
                    DesignerHost.SelectItem(item);
                    AppViewModel.Current.SetXamlIsFocused(true);
                }
            }
        }
    }

    private void TopTabControl_MouseDown(object sender, MouseButtonEventArgs e)
    {
        OnNavigationMenuButtonClick();
    }

    private void TabBorder_MouseDown(object sender, MouseButtonEventArgs e)
    {
        OnNavigationMenuButtonClick();
    }

    private void AppBar_MouseDown(object sender, MouseButtonEventArgs e)
    {
        OnNavigationMenuButtonClick();
    }

    private void NavigationView_MouseDown(object sender, MouseButtonEventArgs e)
    {
        Keyboard.ClearFocus();
        AppViewModel.Current.SelectNavigationPage();
    }

    private void OnNavigationMenuButtonClick()
    {
        Keyboard.ClearFocus();
        AppViewModel.Current.SelectRootPageObject();
        AppViewModel.Current.CloseNavigationPane();
    }

    private void NavigationView_CloseButtonClicked(object sender, System.EventArgs e)
    {
        // The close button and a double-click both hide the master pane.
        MasterAppBar.IsMasterPresented = false;
    }

    private void NavigationView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        MasterAppBar.IsMasterPresented = false;
    }
}
