/*
 * Page that lists the available shortcuts and pins the one the user selects. On selection it
 * requires an icon and asks the manager to pin the shortcut with its name, its icon passed through
 * IconCodec.b, and its URL. If pinning succeeds, the shortcut is added to PinnedShortcuts. Any
 * error is shown as an alert, and the page always returns to the root afterwards.
 */
using System;
using AlveMex.Data;
using AlveMex.Data.Translations;
using Xamarin.Forms;

internal sealed class ShortcutPage : ContentPage
{
    public ShortcutPage()
    {
        Title = Translations.Get("Add a shortcut");
        Padding = LayoutHelpers.a(0d, 12d, 0d, 0d);
        Content = CreateContent();
        BackgroundColor = Color.Transparent;
    }
    private View CreateContent()
    {
        var list = new ItemListView(null);
        list.ItemSelected += async (sender, item) =>
        {
            try
            {
                try
                {
                    var shortcut = (AlveMex.Data.Shortcut)item;

                    if (String.IsNullOrEmpty(shortcut.Icon))
                    {
                        // Throwing here sends the missing-icon case into the same alert that
                        // pinning errors use.
                        throw new Exception("You have to provide an icon for your shortcut.");
                    }

                    var pinned = await AlveMex.App.App.Current.Manager.PinShortcut(shortcut.DisplayName, IconCodec.b(shortcut.Icon),
                        shortcut.Url);
                    // A pin that returns false is neither recorded nor reported, and the page
                    // still returns to the root.
                    if (pinned)
                    {
                        AlveMex.App.App.Current.Manager.PinnedShortcuts.Add(shortcut);
                        AlveMex.App.App.Current.fqa();
                    }
                }
                catch (Exception e)
                {
                    await AlveMex.App.App.Current.Manager.DisplayAlert(null, e.Message, null, "OK");
                }
            }
            finally
            {
                // The outer finally pops to the root after a success, a declined pin or a shown
                // alert.
                await AlveMex.App.App.Current.Manager.PopToRoot();
            }
        };
        // When Shortcuts.Current is null, the list receives null items.
        list.SetItems(AlveMex.Data.Shortcuts.Current?.Items);

        var scrollView = new ScrollView();
        scrollView.Content = list;
        return scrollView;
    }
}
