/*
 * Builds a full-screen page for a device's video stream. A grid holds a media element bound to
 * "@Device.Stream" and, if requested, a close button that calls PopPage on the App target. The
 * page hides the app, safe-area, navigation and status bars over a black background image. One app
 * bar Refresh command calls Refresh on App.
 */
using System.Collections.Generic;
using AlveMex.AutoGen;
using AlveMex.AutoGen.Controllers;
using AlveMex.Data;

internal sealed class AlveMexPageFactory : BaseController
{
    public AlveMexPageFactory()
    {
    }

    public AlveMexContentPage BuildPage(bool showCloseButton)
    {
        var grid = new Grid();
        // Items is assigned here before any Add call below, so those calls always have a list to
        // add to.
        grid.Items = new List<BaseControl1>();

        var mediaElement = new MediaElement();
        // Source takes a binding expression string rather than a stream object, so the page shows
        // whichever Device the binding resolves to.
        mediaElement.Source = CreateBinding("@Device.Stream");
        mediaElement.AutoPlay = "True";
        mediaElement.Stretch = Stretch.Fill;
        grid.Items.Add(mediaElement);

        // With showCloseButton false, PopPage is never wired up here, so the page can only be left
        // by other means.
        if (showCloseButton)
        {
            var closeButton = CreateIconButton(FontSymbol.Close);
            closeButton.OnEvent("Clicked").Actions.Add(new MethodAction
            {
                TargetName = "App",
                Method = "PopPage"
            });
            closeButton.Name = "CloseButton";
            closeButton.VerticalAlignment = "Top";
            closeButton.HorizontalAlignment = "Right";
            closeButton.Foreground = "#FFFFFFFF";
            grid.Items.Add(closeButton);
        }

        var result = new AlveMexContentPage
        {
            Content = grid
        };
        result.IsAppBarVisible = BarVisible.False;
        result.IsSafeAreaEnabled = BarVisible.False;
        result.IsNavigationBarVisible = BarVisible.False;
        result.IsStatusBarVisible = BarVisible.False;
        result.BackgroundImage = "black_background.png";

        var action = new MethodAction
        {
            TargetName = "App",
            Method = "Refresh"
        };
        
        var refreshCommand = new AppBarButton
        {
            Text = "Refresh",
            Icon = FontSymbol.Refresh.ToString(),
            Triggers = new List<TriggerBase>()
        };
        refreshCommand.Triggers.AddEventTrigger("Clicked", action);
        // PrimaryCommands is replaced with a new collection, so the page ends up with exactly one
        // command: Refresh.
        result.PrimaryCommands = new System.Collections.ObjectModel.ObservableCollection<AppBarButton>();
        result.PrimaryCommands.Add(refreshCommand);
        
        return result;
    }
}
