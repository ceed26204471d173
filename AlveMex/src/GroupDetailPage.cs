/*
 * Shows a group's device tiles in a grid sized by screen width, plus a hint label whose visibility
 * is bound to the grid's IsEmpty. The page's title and background image bind to the group. The
 * grid is populated on the first appearance that finds it dirty and refreshed on every dirty
 * appearance. Content changes while the page is shown queue a refresh on the main thread, and
 * IsShownProperty records visibility for that check.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

internal sealed class GroupDetailPage : ContentPage
{
    private bool loaded;
    private DeviceTileGrid tileGrid;
    private ExtendedLabel emptyLabel;
    private readonly AlveMex.Data.Group group;

    public GroupDetailPage(AlveMex.Data.Group group)
    {
        Disappearing += OnDisappearing;
        Appearing += OnAppearing;
        BackgroundColor = Color.Transparent;
        this.group = group;

        // Breakpoints pick tile size: a width of 380 gives tiles of 168 with spacing 6, while
        // anything under 360 gives 158 with spacing 2.
        double width = GetScreenWidth();
        int tileWidth;
        int spacing;
        if (width >= 410)
        {
            tileWidth = 184;
            spacing = 6;
        }
        else if (width >= 375)
        {
            tileWidth = 168;
            spacing = 6;
        }
        else if (width >= 360)
        {
            tileWidth = 165;
            spacing = 6;
        }
        else
        {
            tileWidth = 158;
            spacing = 2;
        }

        tileGrid = new DeviceTileGrid(tileWidth, 140, spacing, spacing);
        tileGrid.Group = group.Name;
        tileGrid.ContentChanged += OnTilesChanged;
        tileGrid.HorizontalOptions = LayoutOptions.Center;
        tileGrid.VerticalOptions = LayoutOptions.Center;
        tileGrid.Margin = new Thickness(0, 1, 0, 0);

        emptyLabel = new ExtendedLabel();
        emptyLabel.FontSize = 15;
        emptyLabel.Text = "Click the '+' button on the top right to add devices to this group.";
        emptyLabel.HorizontalOptions = LayoutOptions.Center;
        emptyLabel.VerticalOptions = LayoutOptions.Center;
        emptyLabel.TextColor = Theme.ForegroundColor;
        emptyLabel.TextWrapping = TextWrapping.Wrap;
        emptyLabel.Margin = new Thickness(30);
        // The label shows only while the grid reports IsEmpty, so it and the tiles share one grid
        // cell without competing.
        emptyLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEmpty") { Source = tileGrid });

        BindingContext = group;
        this.SetBinding(Page.TitleProperty, "DisplayName");
        // The group's BackgroundImage value passes through LocalizedStringConverter before
        // reaching the page.
        this.SetBinding(PageNavigationHelper.BackgroundImageProperty, "BackgroundImage", BindingMode.Default, new LocalizedStringConverter());

        Grid grid = new Grid();
        grid.HorizontalOptions = LayoutOptions.Fill;
        grid.VerticalOptions = LayoutOptions.Fill;
        grid.Children.Add(tileGrid);
        grid.Children.Add(emptyLabel);
        Content = grid;
    }

    internal AlveMex.Data.Group GetGroup()
    {
        return group;
    }

    private void OnAppearing(object sender, EventArgs e)
    {
        // Set before anything else so VisibilityHelper and OnTilesChanged see the page as shown.
        SetValue(PageNavigationHelper.IsShownProperty, true);
        VisibilityHelper.RefreshVisibility(this);
        if (tileGrid.IsDirty)
        {
            // Populate runs once; if the grid is not dirty on first appearance, loaded stays false
            // and population waits for a later dirty appearance.
            if (!loaded)
            {
                loaded = true;
                tileGrid.Populate();
            }
            tileGrid.Refresh();
        }
    }

    private void OnDisappearing(object sender, EventArgs e)
    {
        SetValue(PageNavigationHelper.IsShownProperty, false);
        VisibilityHelper.RefreshVisibility(this);
    }

    private double GetScreenWidth()
    {
        // On WPF the designer's simulator profile width stands in for the device screen size.
        if (Device.RuntimePlatform == "WPF")
        {
            return AlveMex.Data.DesignerSettings.Current.SimulatorProfile.Width;
        }
        return Device.Info.ScaledScreenSize.Width;
    }

    private void OnTilesChanged(object sender, EventArgs e)
    {
        // Changes while hidden are not refreshed here; OnAppearing handles them later because
        // IsDirty stays set.
        if ((bool)GetValue(PageNavigationHelper.IsShownProperty) && tileGrid.IsDirty)
        {
            Device.BeginInvokeOnMainThread(RefreshTiles);
        }
    }

    private void RefreshTiles()
    {
        tileGrid.Refresh();
    }
}
