/*
 * Shows the available shortcuts and tries to pin the tapped one. When pinning succeeds, the
 * shortcut is recorded and the settings page is refreshed. Whatever the outcome, navigation then
 * returns to the root page.
 */
using System;
using AlveMex.App.Views;
using AlveMex.Data;
using Xamarin.Forms;
using View = Xamarin.Forms.View;

namespace AlveMex.App.Pages
{
    class AddShortcutPage : ContentPage
    {
        public AddShortcutPage()
        {
            this.Title = AlveMex.Data.Translations.Translations.Get("Add a shortcut");
            Padding = ControlFactory.CreateThickness(0, 12, 0, 0);
            Content = CreateContent();

            BackgroundColor = Color.Transparent;
        }

        private View CreateContent()
        {
            var list = new ListViewWithIconBackground(null);
            list.ItemClicked += AddShortcut;
            // When there is no current Shortcuts instance, the list is loaded with null.
            list.Load(Shortcuts.Current?.Items);
            return new ScrollView { Content = list };
        }

        private async void AddShortcut(object sender, INameAndIcon e)
        {
            try
            {
                // A clicked item that is not a Shortcut throws here and, like a missing icon, ends
                // in the error alert.
                var item = (Shortcut)e;
                if (string.IsNullOrEmpty(item.Icon))
                    throw new Exception("You have to provide an icon for your shortcut.");
                // Only a true result from PinShortcut records the item and refreshes settings;
                // false does neither and shows nothing.
                if (await App.Current.Manager.PinShortcut(item.DisplayName, ImageSourceCreator.CreateProjectImage ( item.Icon), item.Url))
                {
                    App.Current.Manager.PinnedShortcuts.Add((Shortcut)item);
                    App.Current.UpdateSettingsPage();
                }
            }
            catch (Exception ex)
            {
                await App.Current.Manager.DisplayAlert(null, ex.Message, null, "OK");
            }
            finally
            {
                // This runs after any alert is dismissed, so the page closes after success,
                // refusal and error alike.
                await App.Current.Manager.PopToRoot();
            }
        }
    }
}
