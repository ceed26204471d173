using AlveMex.App.PropertyControllers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App
{
    /// <summary>
    /// A label showing the current time in Format (a .NET date and time format), refreshed every
    /// RefreshInterval milliseconds while the page is shown.
    /// </summary>
    internal sealed class DigitalClockController : ViewController
    {
        private readonly string _format;
        private readonly int _refreshInterval;
        private int _timerVersion;

        private ExtendedLabel Control => (ExtendedLabel)View;

        public DigitalClockController(string format, int refreshInterval) : base(new ExtendedLabel())
        {
            _format = format;
            _refreshInterval = refreshInterval > 0 ? refreshInterval : 1000;

            AddProperty("Foreground", new ColorPropertyController(ExtendedLabel.TextColorProperty, Theme.ForegroundColor));
            AddProperty("HorizontalTextAlignment", new HorizontalTextAlignmentPropertyController(ExtendedLabel.HorizontalTextAlignmentProperty));
            AddProperty("TextDecorations", new TextDecorationsPropertyController(ExtendedLabel.TextDecorationsProperty));
            AddProperty("TextTrimming", new TextTrimmingPropertyController(ExtendedLabel.TextTrimmingProperty));
            AddProperty("TextWrapping", new TextWrappingPropertyController(ExtendedLabel.TextWrappingProperty));
            AddProperty("FontFamily", new StringPropertyController(ExtendedLabel.FontFamilyProperty));
            AddProperty("FontSize", new FontSizePropertyController(ExtendedLabel.FontSizeProperty));
            AddProperty("FontStyle", new FontStylePropertyController(ExtendedLabel.FontStyleProperty));
            AddProperty("FontWeight", new FontWeightPropertyController(ExtendedLabel.FontWeightProperty));
        }

        public override void FinishedLoadingExtraProperties()
        {
            base.FinishedLoadingExtraProperties();
            UpdateTime();
        }

        private void UpdateTime()
        {
            Control.Text = string.IsNullOrEmpty(_format) ? DateTime.Now.ToString("t") : DateTime.Now.ToString(_format);
        }

        protected override void OnLoaded(EventArgs e)
        {
            base.OnLoaded(e);
            int version = ++_timerVersion;

            Device.StartTimer(TimeSpan.FromMilliseconds(_refreshInterval), () =>
            {
                if (version != _timerVersion)
                    return false;

                UpdateTime();
                return true;
            });
        }

        protected override void OnUnloaded(EventArgs e)
        {
            base.OnUnloaded(e);
            _timerVersion++;
        }
    }
}
