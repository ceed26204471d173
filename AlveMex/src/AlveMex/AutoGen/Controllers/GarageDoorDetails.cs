/*
 * Builds the detail page for a door device at "@Device.Door": two 192-unit icon buttons and a text
 * label, stacked vertically and centered inside a scroll viewer. Both buttons register a "Clicked"
 * trigger on the same path, one with "Open" and one with "Closed", and the label's text is bound
 * to that path to show its current value.
 */
using System.Collections.Generic;
using AlveMex.AutoGen;
using AlveMex.Data;
using Label = AlveMex.Data.Label;

namespace AlveMex.AutoGen.Controllers
{
    static class GarageDoorDetails
    {
        public static AlveMexContentPage Create()
        {
            // This one path is shared by both triggers and the label binding, so editing it moves
            // all three together.
            var deviceBindingPath = "@Device.Door";

            var mainPanel = new StackPanel()
            {
                Items = new List<BaseControl1>(),
                HorizontalAlignment = "Center",
                VerticalAlignment = "Center"
            };

            var openButton = new Button
            {
                Width = "192",
                Height = "192",
                Icon = FontSymbol.Open_Door.ToString(),
                IconSize = "80"
            };
            openButton.AddEventTrigger("Clicked", deviceBindingPath, "Open");

            var closeButton = new Button
            {
                Width = "192",
                Height = "192",
                Icon = FontSymbol.Close_Door.ToString(),
                IconSize = "80"
            };
            closeButton.AddEventTrigger("Clicked", deviceBindingPath, "Closed");

            // The grid has a fixed height of 96 and holds only the state label, which sits
            // centered in it.
            var stateGrid = new Grid() {Height = "96", Items = new List<BaseControl1>()};
            stateGrid.Items.Add(new Label()
            {
                VerticalAlignment = "Center", HorizontalAlignment = "Center",
                FontSize = "24",
                Text = deviceBindingPath.CreateBinding()
            });

            // The order of adding sets the vertical order: open, then close, then the state label.
            mainPanel.Items.Add(openButton);
            mainPanel.Items.Add(closeButton);
            mainPanel.Items.Add(stateGrid);

            return new AlveMexContentPage() {Content = new ScrollViewer() {Content = mainPanel}};
        }
    }
}
