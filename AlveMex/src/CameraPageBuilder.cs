/*
 * Builds the camera details page as a tree of control descriptions: a media player over a
 * background image, a hidden button to show events, and an events panel with a header and a media
 * browser. The controls are wired through event triggers that refer to each other by string name,
 * such as PlayerElement, EventsBrowser, CameraDetails and the grid row names. Renaming any of them
 * silently breaks the triggers that target it. The live flag decides whether the player starts on
 * its own and whether a clicked event has to be started explicitly.
 */
using System.Collections.Generic;
using System.Linq;
using AlveMex.AutoGen;
using AlveMex.AutoGen.Controllers;
using AlveMex.Data;

internal sealed class CameraPageBuilder : BaseController
{
    public CameraPageBuilder()
    {
    }

    /// <summary>
    /// Returns two script statements that set the player source from the event's Uri and then start
    /// playback.
    /// </summary>
    string GetOnLoadedJson()
    {
        return "PlayerElement.Source = e.Uri;\r\nPlayerElement.Play();\r\n";
    }

    public AlveMexContentPage BuildCameraPage(bool live)
    {
        var thumbnail = new ImageElement
        {
            Image = "camera_background.png",
            Row = 0,
        };

        // AutoPlay gets "True" or "False" from live, and Source starts bound to the device's live
        // stream.
        var playerElement = new MediaElement()
        {
            Name = "PlayerElement",
            AutoPlay = live.ToString(),
            AreTransportControlsEnabled = "False",
            Source = CreateBinding("@Device.Stream")
        };

        // On load the player returns to the live state: event selection cleared, transport
        // controls off, source rebound to the stream.
        var eventTrigger = playerElement.OnEvent("Loaded");
        eventTrigger.Actions.Add(new MethodAction { TargetName = "EventsBrowser", Method = "ClearSelection" });
        eventTrigger.Actions.Add(new PropertyAction { TargetName = "PlayerElement", Property = "AreTransportControlsEnabled", Value = "False" });
        eventTrigger.Actions.Add(new PropertyAction { TargetName = "PlayerElement", Property = "Source", Value = CreateBinding("@Device.Stream") });

        var topGrid = new Grid()
        {
            Items = new List<BaseControl1>(),
            Row = 0,
        };

        topGrid.Items.Add(playerElement);

        // Starts hidden; it only appears when the close button collapses the events panel.
        var showEventsButton = CreateShowEventsButton();
        showEventsButton.Name = "ShowEventsButton";
        showEventsButton.Row = 0;
        showEventsButton.VerticalAlignment = "Top";
        showEventsButton.HorizontalAlignment = "Right";
        showEventsButton.IsVisible = "False";

        // Rows 2 and 3 hold the events panel, 228 fixed plus the remaining space. The show and
        // close triggers rewrite these heights by row name.
        var bottomGrid = new Grid()
        {
            Items = new List<BaseControl1>(),
            RowDefinitions = new List<RowDefinition>
            {
                new RowDefinition { Name = "PlayerRow", Height = "Auto" },
                new RowDefinition { Name = "ShowEventsRow", Height = "Auto" },
                new RowDefinition { Name = "EventsRow1", Height = ShowEventsRowHeight().ToString() },
                new RowDefinition { Name = "EventsRow2", Height = "*" }
            }
        };

        // Items are added in this order, so the player grid, also in row 0, draws over the
        // background image.
        bottomGrid.Items.Add(thumbnail);
        bottomGrid.Items.Add(topGrid);
        bottomGrid.Items.Add(showEventsButton);

        var mediaBrowser = new MediaBrowser()
        {
            Name = "EventsBrowser",
            ItemsSource = CreateBinding("@Device.EventBrowser"),
            FontSize = "15",
            ItemHeight = "60",
            IconPosition = "Left",
            Foreground = AutoGenResources.GetStaticResource("ForegroundBrush6"),
            IconSize = Devices.Current.Sources.OfType<NetatmoClient>().Any() ? "52" : "86",
            IconSpacing = "16",
            ItemPadding = "16,0,0,0",
            HorizontalContentAlignment = "Left",
            Row = 1,
        };

        // Clicking an event enables transport controls and plays the selected item instead of the
        // stream. That change to transport controls is also what reveals the Go Live button.
        var itemClickedTrigger = mediaBrowser.OnEvent("ItemClicked");
        itemClickedTrigger.Actions.Add(new PropertyAction { TargetName = "PlayerElement", Property = "AreTransportControlsEnabled", Value = "True" });
        itemClickedTrigger.Actions.Add(new PropertyAction { TargetName = "PlayerElement", Property = "Source", Value = CreateBinding("EventsBrowser", "SelectedItem") });

        // Without live, AutoPlay is "False", so the clicked recording needs an explicit Play call.
        if (!live)
        {
            itemClickedTrigger.Actions.Add(new MethodAction { TargetName = "PlayerElement", Method = "Play" });
        }

        // The header takes the first 48 units and the browser, at Row 1, fills the rest. Spanning
        // rows 2 and 3 lets a row height of 0 collapse the panel.
        var eventsGrid = new Grid()
        {
            Items = new List<BaseControl1>(),
            RowDefinitions = new List<RowDefinition>
            {
                new RowDefinition { Height = GetSizeAsString(48)},
                new RowDefinition { Height = "*" }
            },
            Row = 2,
            RowSpan = 2,
        };

        eventsGrid.Items.Add(CreateEventsHeader());
        eventsGrid.Items.Add(mediaBrowser);

        bottomGrid.Items.Add(eventsGrid);

        // The page is named CameraDetails so that the show and close button triggers can toggle
        // its bars.
        var page = CreateNonScrollablePage(bottomGrid);
        page.Triggers = new List<TriggerBase>();
        page.Name = "CameraDetails";

        var refreshItem = new AppBarButton { Text = "Refresh", Icon = FontSymbol.RefreshStatus.ToString() };
        var powerItem = new AppBarButton { Text = "Power", Icon = FontSymbol.Power.ToString(), Triggers = TileCreator.CreateBindingTriggers("@Device.Switch", "On", "Off", "On") };

        refreshItem.Triggers = new List<TriggerBase>();
        // Only the refresh button is put in PrimaryCommands; it calls RefreshDevice on the object
        // named App.
        refreshItem.Triggers.OnEvent("Clicked").Actions.Add(new MethodAction { TargetName = "App", Method = "RefreshDevice" });

        page.PrimaryCommands = new System.Collections.ObjectModel.ObservableCollection<AppBarButton>();
        page.PrimaryCommands.Add(refreshItem);
        page.BackgroundImage = "black_background.png";

        return page;
    }

    /// <summary>
    /// Three columns: the title on the left, the Go Live button centred in the Auto column, and the
    /// icon buttons on the right.
    /// </summary>
    BaseControl1 CreateEventsHeader()
    {
        var headerText = new Label()
        {
            Name = "EventsTitleLabel",
            FontSize = GetSizeAsString(15),
            FontWeight = "Bold",
            VerticalAlignment = "Center",
            HorizontalAlignment = "Stretch",
            TextAlignment = "Left",
            Text = CreateBinding("EventsBrowser", "Title"),
            Margin = GetPadding(16, 0, 0, 0),
            Column = 0,
        };

        var dateButton = CreateDateButton();
        dateButton.Column = 1;

        var headerButtons = new StackPanel()
        {
            Items = new List<BaseControl1>(),
            Orientation = "Horizontal",
            HorizontalAlignment = "Right",
        };

        // In the horizontal stack, add order is left-to-right order: Forward, Back, then Close.
        headerButtons.Items.Add(CreateIconButton(FontSymbol.Forward, new MethodAction { TargetName = "EventsBrowser", Method = "GoForward" }));
        headerButtons.Items.Add(CreateIconButton(FontSymbol.Back, new MethodAction { TargetName = "EventsBrowser", Method = "GoBack" }));
        headerButtons.Items.Add(CloseButton());

        headerButtons.Column = 2;

        var headerGrid = new Grid()
        {
            ColumnDefinitions = new List<ColumnDefinition>
            {
                new ColumnDefinition { Width = "*" },
                new ColumnDefinition { Width = "Auto" },
                new ColumnDefinition { Width = "*" }
            },
            Items = new List<BaseControl1>()
        };

        headerGrid.Items.Add(headerText);
        headerGrid.Items.Add(dateButton);
        headerGrid.Items.Add(headerButtons);

        return headerGrid;
    }

    /// <summary>
    /// Undoes CloseButton: shows the page bars, sizes the player row to its content, and puts the
    /// events rows back to 228 and "*". It then hides itself. It uses ShowEventsRowHeight so the
    /// restored height matches the one set at build time.
    /// </summary>
    Button CreateShowEventsButton()
    {
        var button = CreateIconButton(FontSymbol.MapDrive);
        var trigger = button.OnEvent("Clicked");
        trigger.Actions.Add(new PropertyAction { TargetName = "CameraDetails", Property = "IsAppBarVisible", Value = "True" });
        trigger.Actions.Add(new PropertyAction { TargetName = "CameraDetails", Property = "IsStatusBarVisible", Value = "True" });
        trigger.Actions.Add(new PropertyAction { TargetName = "CameraDetails", Property = "IsNavigationBarVisible", Value = "True" });
        trigger.Actions.Add(new PropertyAction { TargetName = "PlayerRow", Property = "Height", Value = "Auto" });
        trigger.Actions.Add(new PropertyAction { TargetName = "EventsRow1", Property = "Height", Value = $"{ShowEventsRowHeight()}" });
        trigger.Actions.Add(new PropertyAction { TargetName = "EventsRow2", Property = "Height", Value = "*" });
        trigger.Actions.Add(new PropertyAction { TargetName = "ShowEventsButton", Property = "IsVisible", Value = "False" });

        return button;
    }

    /// <summary>
    /// Player-only mode: hides the page bars, gives the player row all the space, sets both events
    /// rows to 0 and shows ShowEventsButton.
    /// </summary>
    Button CloseButton()
    {
        var button = CreateIconButton(FontSymbol.Clear);
        var trigger = button.OnEvent("Clicked");
        trigger.Actions.Add(new PropertyAction { TargetName = "CameraDetails", Property = "IsAppBarVisible", Value = "False" });
        trigger.Actions.Add(new PropertyAction { TargetName = "CameraDetails", Property = "IsStatusBarVisible", Value = "False" });
        trigger.Actions.Add(new PropertyAction { TargetName = "CameraDetails", Property = "IsNavigationBarVisible", Value = "False" });
        trigger.Actions.Add(new PropertyAction { TargetName = "PlayerRow", Property = "Height", Value = "*" });
        trigger.Actions.Add(new PropertyAction { TargetName = "EventsRow1", Property = "Height", Value = "0" });
        trigger.Actions.Add(new PropertyAction { TargetName = "EventsRow2", Property = "Height", Value = "0" });
        trigger.Actions.Add(new PropertyAction { TargetName = "ShowEventsButton", Property = "IsVisible", Value = "True" });

        return button;
    }

    /// <summary>
    /// Starts hidden and returns the player to the live stream, like the Loaded trigger, but also
    /// calls Play.
    /// </summary>
    Button CreateDateButton()
    {
        var button = new Button()
        {
            Foreground = AutoGenResources.GetStaticResource("AccentBrush"),
            Text = "Go Live",
            HorizontalAlignment = "Center",
            Width = "70",
            Height = "48",
            IsVisible = "False",
        };

        var trigger = button.OnEvent("Clicked");
        trigger.Actions.Add(new PropertyAction { TargetName = "PlayerElement", Property = "AreTransportControlsEnabled", Value = "False" });
        trigger.Actions.Add(new PropertyAction { TargetName = "PlayerElement", Property = "Source", Value = CreateBinding("@Device.Stream") });
        trigger.Actions.Add(new MethodAction { TargetName = "PlayerElement", Method = "Play" });
        trigger.Actions.Add(new MethodAction { TargetName = "EventsBrowser", Method = "ClearSelection" });

        // Shows the button once PlayerElement's AreTransportControlsEnabled becomes "True", which
        // only happens after an event is clicked.
        button.OnEvent("PlayerElement", "AreTransportControlsEnabled", "True", new Setter() { Property = "IsVisible", Value = "True" });

        return button;
    }

    /// <summary>
    /// Height of the fixed events row, shared by the initial row definition and the show-events
    /// trigger.
    /// </summary>
    int ShowEventsRowHeight()
    {
        return 228;
    }
}
