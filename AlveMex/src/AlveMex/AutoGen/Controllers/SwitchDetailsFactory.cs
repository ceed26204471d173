using System.Collections.Generic;
using AlveMex.Data;
using Label = AlveMex.Data.Label;

namespace AlveMex.AutoGen.Controllers
{
    /// <summary>
    /// Details page of a TV or receiver: a large power button (the PowerToggle media command) and
    /// beneath it the input source, or the TV channel when the device has no input source shown.
    /// </summary>
    internal sealed class SwitchDetailsFactory : BaseController
    {
        private readonly bool _showInputSource;

        public SwitchDetailsFactory(bool showInputSource)
        {
            _showInputSource = showInputSource;
        }

        public AlveMexContentPage CreatePage()
        {
            var powerButton = CreateIconButton(FontSymbol.Power, "@Device.MediaCommand", "PowerToggle");
            powerButton.Width = "192";
            powerButton.Height = "192";
            powerButton.IconSize = "80";
            powerButton.HorizontalAlignment = "Center";

            var label = new Label()
            {
                HorizontalAlignment = "Center",
                FontSize = "20",
                Text = CreateBinding(_showInputSource ? "@Device.InputSource" : "@Device.TvChannel.Name")
            };

            var mainPanel = new StackPanel()
            {
                Items = new List<BaseControl1>() { powerButton, label },
                VerticalAlignment = "Center"
            };

            return CreatePage(mainPanel);
        }
    }
}
