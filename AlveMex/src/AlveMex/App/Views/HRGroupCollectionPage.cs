using AlveMex.App.Pages;
using AlveMex.Data;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App.Views
{
    /// <summary>
    /// The page "Groups/&lt;collection&gt;": one button per group; a tap opens the group page.
    /// </summary>
    class HRGroupCollectionPage : ContentPage
    {
        private ToolbarItem _alexaButton;

        internal GroupCollection Data { get; }

        public HRGroupCollectionPage(GroupCollection collection)
        {
            Data = collection;
            Title = collection.DisplayName ?? collection.Name;
            BackgroundColor = Color.Transparent;
            Appearing += (s, e) =>
            {
                SetValue(PageAttachedProperties.IsShownProperty, true);
                VisualElementAttachedProperties.UpdateActualIsVisible(this);
            };
            Disappearing += (s, e) =>
            {
                SetValue(PageAttachedProperties.IsShownProperty, false);
                VisualElementAttachedProperties.UpdateActualIsVisible(this);
            };

            if (!string.IsNullOrEmpty(collection.BackgroundImage))
                SetValue(PageAttachedProperties.BackgroundImageProperty, collection.BackgroundImage);

            ShowGroups();
            if (collection.Groups != null)
                collection.Groups.CollectionChanged += (s, e) => ShowGroups();

            // '+' adds a group, Edit opens the collection's editor (its groups and their devices).
            ToolbarItems.Add(ControlFactory.CreateToolbarItem("Add", FontSymbol.Add, async () => await GroupCollectionEditor.AddGroupToCollection(collection)));
            ToolbarItems.Add(ControlFactory.CreateToolbarItem("Edit", FontSymbol.Edit, async () =>
                await AppManagerBase.Current.ShowEditor(new GroupCollectionEditor(collection), new EditorOptions { IsDeleteButtonVisible = true, IsNameEntryVisible = false })));
            UpdateAlexaButtonVisibility();
        }

        private void ShowGroups()
        {
            var collection = Data;
            var panel = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = ControlFactory.CreateThickness(19, 0, 19, 16),
                Spacing = ControlFactory.GetHeightInDevicePixels(10),
            };

            foreach (Group group in collection.Groups ?? Enumerable.Empty<Group>())
            {
                string pageName = "Groups/" + collection.Name + "/" + group.Name;
                var button = ControlFactory.CreateButton(group.DisplayName ?? group.Name, async x =>
                {
                    try
                    {
                        await App.Current.DetailPage.SafePushAsync(pageName);
                    }
                    catch (Exception ex)
                    {
                        AppManagerBase.Current.ShowToast(ex.Message);
                    }
                });
                if (!string.IsNullOrEmpty(group.Icon))
                    button.Icon = ImageSourceCreator.CreateProjectIcon(group.Icon);
                panel.Children.Add(button);
            }

            Content = new ScrollView { VerticalOptions = LayoutOptions.Start, Content = panel };
        }

        /// <summary>
        /// The Alexa button shows where the platform has the voice service and the project has an
        /// Alexa source.
        /// </summary>
        public void UpdateAlexaButtonVisibility()
        {
            bool visible = AppManagerBase.Current.SupportsAlexaVoiceService
                && Devices.Current?.Sources?.OfType<AlveMex.Data.AlexaVoiceService>().Any() == true;

            if (visible && _alexaButton == null)
            {
                _alexaButton = new ToolbarItem { Text = "Alexa", Command = new Command(() => AppManagerBase.Current.OpenAlexa()) };
                ToolbarItems.Add(_alexaButton);
            }
            else if (!visible && _alexaButton != null)
            {
                ToolbarItems.Remove(_alexaButton);
                _alexaButton = null;
            }
        }
    }
}
