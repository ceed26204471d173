using AlveMex.Data;
using AlveMex.Data.Translations;
using System;
using System.Linq;
using Xamarin.Forms;

namespace AlveMex.App.Pages
{
    /// <summary>
    /// Base of the pages shown as the app's settings (settings, customer and business login).
    /// </summary>
    internal class ISettingsPage : DefaultContentPage
    {
        /// <summary>
        /// Rebuilds the content after the settings changed (e.g. a pinned shortcut).
        /// </summary>
        public virtual void Update()
        {
        }
    }

    /// <summary>
    /// The settings root: add device, background image, shortcuts and account.
    /// </summary>
    internal class SettingsPage : ISettingsPage
    {
        public SettingsPage()
        {
            Title = Translations.Get("Settings");
            BackgroundColor = Color.Transparent;
            Update();
        }

        public override void Update()
        {
            var panel = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = ControlFactory.CreateThickness(19, 0, 19, 16),
                Spacing = ControlFactory.GetHeightInDevicePixels(10),
            };

            panel.Children.Add(ControlFactory.CreateButton(Translations.Get("Add Device"), x => AddDevicePage.Show()));

            panel.Children.Add(ControlFactory.CreateButton(Translations.Get("Background Image"), async x =>
                await Open(CreateBackgroundImagePage)));

            if (Shortcuts.Current?.Items?.Any() == true)
            {
                panel.Children.Add(ControlFactory.CreateButton(Translations.Get("Shortcuts"), async x =>
                    await Open(() => new AddShortcutPage())));
            }

            if (App.Current.LoginPage != null)
            {
                panel.Children.Add(ControlFactory.CreateButton(Translations.Get("Account"), x => App.Current.GoToLoginPage()));
            }

            Content = new ScrollView { VerticalOptions = LayoutOptions.Start, Content = panel };
        }

        /// <summary>
        /// The image chosen becomes the app's background (AppSettings.xml) and the start page's,
        /// as the object editor sets the image of a group.
        /// </summary>
        private static Page CreateBackgroundImagePage()
        {
            var imagePage = new BackgroundImagePage(AppManagerBase.Current.CurrentBackgroundImage);
            imagePage.ImageSelected += (sender, value) =>
            {
                Data.AppSettings.Current.BackgroundImage = value;
                AppManagerBase.Current.SaveAppSettingsFile();
                App.Current.DetailPage.Controller?.Properties["BackgroundImage"].SetValueFromScript(BackgroundImageHelper.GetPathFromFileName(value));
                App.Current.Manager.PopPage();
            };
            return imagePage;
        }

        /// <summary>
        /// Settings pages open behind the settings password, when the project has one.
        /// </summary>
        private static async System.Threading.Tasks.Task Open(Func<Page> createPage)
        {
            try
            {
                if (await AppManagerBase.Current.AuthorizeSettingsAccess())
                    await AppManagerBase.Current.PushPage(createPage());
            }
            catch (Exception ex)
            {
                await AppManagerBase.Current.DisplayAlert(null, ex.Message, null, "OK");
            }
        }
    }
}
