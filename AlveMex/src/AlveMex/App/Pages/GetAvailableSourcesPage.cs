/*
 * Shows a full-screen busy page with a spinner, a "Searching..." label and the app bar hidden. It
 * exposes a CancellationToken that is cancelled when the user presses back. The page itself never
 * closes on back; it only signals cancellation through the token.
 */
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App.Pages
{
    class GetAvailableSourcesPage : ContentPage
    {
        /// <summary>
        /// Read the token before cancellation, because CancelSearch also disposes the source behind
        /// it.
        /// </summary>
        public CancellationToken CancellationToken => _cts.Token;

        private readonly CancellationTokenSource _cts = new CancellationTokenSource();

        public GetAvailableSourcesPage()
        {
            Title = null;
            this.SetIsAppBarVisible(false);

            var panel = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
            };

            var indicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Center,
                Color = Theme.AccentColor,
                IsRunning = true
            };
            
            var busyLabel = new ExtendedLabel
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Text = "Searching...",
                TextColor = Theme.ForegroundColor,
                FontSize = 15,
                Margin = new Thickness(0, 10, 0, 0)
            };


            panel.Children.Add(indicator);
            panel.Children.Add(busyLabel);
            Content = panel;
            BackgroundColor = Color.Transparent;
        }

        private void CancelSearch()
        {
            // The guard means repeated back presses cancel and dispose the source only once.
            if (!_cts.IsCancellationRequested)
            {
                _cts.Cancel();
                _cts.Dispose();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            CancelSearch();

            // Returning true consumes the back press, so this override does not pop the page.
            return true;
        }
    }
}
