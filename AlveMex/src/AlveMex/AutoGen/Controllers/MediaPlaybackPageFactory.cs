using System.Collections.Generic;
using AlveMex.Data;
using Label = AlveMex.Data.Label;

namespace AlveMex.AutoGen.Controllers
{
    /// <summary>
    /// Details page of a media player: album art, title and artist, play/pause/stop buttons that
    /// write PlaybackStatus, and a volume slider for devices with AudioVolume.
    /// </summary>
    internal sealed class MediaPlaybackPageFactory : BaseController
    {
        public AlveMexContentPage CreatePage()
        {
            var albumArt = new WebImage()
            {
                Source = CreateBinding("@Device.AudioTrackData.AlbumArtUri"),
                Width = "192",
                Height = "192",
                HorizontalAlignment = "Center"
            };

            var trackLabel = new Label()
            {
                FontSize = GetSizeAsString(15),
                HorizontalAlignment = "Center",
                TextTrimming = "CharacterEllipsis",
                Margin = GetPadding(15, 15, 15, 15),
                MultiBindingText = CreateMultibinding("{}{0} • {1}", "@Device.AudioTrackData.Title", "@Device.AudioTrackData.Artist")
            };

            var buttons = new StackPanel()
            {
                Items = new List<BaseControl1>()
                {
                    CreateIconButton(FontSymbol.Play, "@Device.PlaybackStatus", "Play"),
                    CreateIconButton(FontSymbol.Pause, "@Device.PlaybackStatus", "Pause"),
                    CreateIconButton(FontSymbol.Stop, "@Device.PlaybackStatus", "Stop")
                },
                Orientation = "Horizontal",
                HorizontalAlignment = "Center"
            };

            var volumeSlider = new Slider()
            {
                Value = CreateBinding("@Device.Volume"),
                Minimum = "0",
                Maximum = "100",
                Width = "320",
                Margin = GetPadding(0, 15, 0, 0),
                HorizontalAlignment = "Center",
                Foreground = AutoGenResources.GetStaticResource("ForegroundBrush")
            };
            volumeSlider.SetVisibility("@Device.Capabilities", "AudioVolume", true);

            var mainPanel = new StackPanel()
            {
                Items = new List<BaseControl1>() { albumArt, trackLabel, buttons, volumeSlider },
                VerticalAlignment = "Center"
            };

            return CreatePage(mainPanel);
        }
    }
}
