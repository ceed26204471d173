/*
 * Builds the detail page for a valve at "@Device.Valve" in the same way as SwitchDetails,
 * including the power icon. The only difference is that the toggle moves between "Open" and
 * "Closed", and a bound label shows the current value under the button.
 */
using System.Collections.Generic;
using AlveMex.AutoGen;
using AlveMex.Data;
using Label = AlveMex.Data.Label;

namespace AlveMex.AutoGen.Controllers
{
    static class ValveDetails
    {
        public static AlveMexContentPage Create()
        {
            var deviceBindingPath = "@Device.Valve";

            var mainPanel = new StackPanel()
            {
                Items = new List<BaseControl1>()
            };

            var valveButton = new Button
            {
                Width = "192",
                Height = "192",
                Icon = FontSymbol.Power.ToString(),
                IconSize = "80",
                HorizontalAlignment = "Center",
                VerticalAlignment = "Center"
            };
            // "Open" and "Closed" are the same strings the garage door page sends from its
            // buttons, but here one toggle button covers both states.
            valveButton.SetAsToggleButton(deviceBindingPath, "Open",
                "Closed", false);

            mainPanel.Items.Add(valveButton);
            mainPanel.Items.Add(new Label()
            {
                VerticalAlignment = "Center",
                HorizontalAlignment = "Center",
                FontSize = "20",
                Text = deviceBindingPath.CreateBinding()
            });

            mainPanel.VerticalAlignment = "Center";

            return new AlveMexContentPage() {Content = new ScrollViewer() {Content = mainPanel}};
        }
    }
}
