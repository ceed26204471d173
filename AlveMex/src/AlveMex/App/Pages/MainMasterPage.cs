/*
 * Builds the flyout menu pane shown beside the detail navigation stack. Update rebuilds the whole
 * content from a NavigationPage data object: a logo row, a separator and the menu grid, or on UWP
 * the menu grid alone. The menu lists the group collections from Groups.Current, the configured
 * menu items and optional account and settings buttons. Each click closes the flyout first, then
 * asks App.Current.DetailPage to replace its root or opens the login page. MenuItems records the
 * page names the menu offers and is rebuilt on every Update.
 */
using AlveMex.App.Icons;
using AlveMex.Communication;
using AlveMex.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;
using NavigationPage = AlveMex.Data.NavigationPage;
using View = Xamarin.Forms.View;
using Grid = Xamarin.Forms.Grid;
using Device = Xamarin.Forms.Device;
using RowDefinition = Xamarin.Forms.RowDefinition;
using Translations = AlveMex.Data.Translations;

namespace AlveMex.App.Pages
{
	internal class MainMasterPage : ContentPage
	{
		/// <summary>
		/// Its IsPresented is cleared before any menu action runs.
		/// </summary>
		FlyoutPage _flyoutPage;

		/// <summary>
		/// Holds "Groups/&lt;name&gt;" for each collection plus each item's page, in menu order; a
		/// new list is built each time the menu grid is built.
		/// </summary>
		public List<string> MenuItems { get; set; }

		public MainMasterPage(FlyoutPage flyoutPage)
		{
			_flyoutPage = flyoutPage;

			Title = "  ";
			BackgroundColor = Color.Transparent;
			Padding = ControlFactory.CreateThickness(0, 10, 0, 0);

			this.SetUseSafeArea();
		}

		/// <summary>
		/// Replaces the menu with an empty view until the next Update.
		/// </summary>
		public void Reset()
		{
			Content = new BoxView();
		}

		public void Update(NavigationPage pageData)
		{
			if (Device.RuntimePlatform == Device.iOS)
			{
				IconImageSource = FontIconFactory.GetFontIconSource(FontSymbol.Menu);
			}

			// The menu sits in a ScrollView so a list taller than the pane can scroll.
			Content = new ScrollView { Content = CreateContent(pageData) };
		}

		public void SelectItem(string item)
		{
		}

		/// <summary>
		/// Adds one row per control and places each control in the row just added; after the first
		/// Add, Count is 1, so the control spans row 0 to 1.
		/// </summary>
		Grid CreateMenuGrid(NavigationPage pageData)
		{
			MenuItems = new List<string>();
			Grid grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
			grid.HorizontalOptions = LayoutOptions.Fill;
			grid.VerticalOptions = LayoutOptions.Fill;

			// Generate groups
			if (pageData.IsGroupsVisible == BooleanEnum.True)
			{
				var groupCollectionCollectionView = ControlFactory.CreateCollectionView(48);
				groupCollectionCollectionView.SelectionMode = SelectionMode.None;
				groupCollectionCollectionView.BackgroundColor = Color.Transparent;
				groupCollectionCollectionView.ItemClicked += CollectionView_ItemClicked;
				// Each drawer row shows the collection's DisplayName, while clicks navigate by its
				// Name.
				groupCollectionCollectionView.ItemTemplate = CollectionViewTemplates.GenerateDrawerTemplate(nameof(GroupCollection.DisplayName));
				groupCollectionCollectionView.ItemsSource = Groups.Current.Collections;

				// Add 
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
				grid.Children.Add(groupCollectionCollectionView, 0, 1, grid.RowDefinitions.Count - 1, grid.RowDefinitions.Count);

				// Add pages for search
				foreach (GroupCollection groupCollection in Groups.Current.Collections)
				{
					MenuItems.Add("Groups/" + groupCollection.Name);
				}
			}

			foreach (var item in pageData.MenuItems)
			{
				MenuItems.Add(item.Page);
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
				grid.Children.Add(CreateButton(item.Icon, item.Title, item.Page), 0, 1, grid.RowDefinitions.Count - 1, grid.RowDefinitions.Count);
			}

			// This star row takes any leftover height, so rows added after it sit below that gap.
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

			// The account entry only appears for apps other than AlveMex, and only when its
			// flag is Default.
			if (App.Current.Manager.AppName != AppName.AlveMex && pageData.IsAccountVisible == BooleanEnum.True)
			{
				var accountButton = ControlFactory.CreateDrawerButtonNEW();
				accountButton.Text = Translations.Translations.Get("Account");
				accountButton.Icon = FontIconFactory.GetFontIconSource(FontSymbol.Person);
				accountButton.Clicked += (sender, e) => HandleAccountButtonClick();

				// Add 
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
				grid.Children.Add(accountButton, 0, 1, grid.RowDefinitions.Count - 1, grid.RowDefinitions.Count);
			}

			if (pageData.IsSettingsVisible == BooleanEnum.True)
			{
				var settingsButton = ControlFactory.CreateDrawerButtonNEW();
				settingsButton.Text = Translations.Translations.Get("Settings");
				settingsButton.Icon = FontIconFactory.GetFontIconSource(FontSymbol.Settings);
				settingsButton.Clicked += (sender, e) => HandleSettingsButtonClick();

				// Add to list
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
				grid.Children.Add(settingsButton, 0, 1, grid.RowDefinitions.Count - 1, grid.RowDefinitions.Count);
			}

			return grid;
		}

		/// <summary>
		/// Only GroupCollection items navigate; any other clicked item is ignored.
		/// </summary>
		private void CollectionView_ItemClicked(object sender, object e)
		{
			if (e is GroupCollection groupCollection)
			{
				HandleHomeButtonClick("Groups/" + groupCollection.Name);
			}
		}

		ExtendedButton CreateButton(string icon, string text, string page)
		{
			ExtendedButton button = ControlFactory.CreateDrawerButtonNEW();
			button.Text = text;
			button.Icon = ImageSourceCreator.CreateProjectIcon(icon);
			// The lambda captures this item's page name, so each button opens its own page.
			button.Clicked += (sender, e) => HandleHomeButtonClick(page);

			return button;
		}

		/// <summary>
		/// AlveMex gets an icon plus a text logo. Other app names get a tinted image asset.
		/// </summary>
		View CreatePaneLogo()
		{
			// Use logo label for TH
			if (AppManagerBase.Current.AppName == AppName.AlveMex)
			{
				Color accentColor = Theme.AccentColor;
				Color backgroundColor = Color.Transparent;

				// Icon
				IconAndTextControl iconControl = new IconAndTextControl();
				iconControl.Icon = FontIconFactory.GetFontIconSource(FontSymbol.TheAlveMex);
				iconControl.HorizontalOptions = LayoutOptions.Start;
				iconControl.VerticalOptions = LayoutOptions.Center;
				iconControl.TextColor = accentColor;
				iconControl.IconSize = 28;
				iconControl.Margin = new Thickness(16, 0, 0, 2);

				// Text
				ExtendedLabel textLabel = new ExtendedLabel();
				textLabel.Text = "The AlveMex";
				textLabel.Margin = new Thickness(6, 4, 0, 0);
				textLabel.HorizontalOptions = LayoutOptions.Start;
				textLabel.VerticalOptions = LayoutOptions.Center;
				textLabel.FontSize = 18;
				textLabel.TextColor = accentColor;
				textLabel.TextWrapping = Xamarin.Forms.Extended.TextWrapping.Wrap;

				if (Device.RuntimePlatform == Device.Android)
				{
					textLabel.FontWeight = FontWeight.Semibold;
				}
				else
				{
					textLabel.FontWeight = FontWeight.Bold;
				}

				StackLayout stackLayout = new StackLayout { Spacing = 0, Orientation = StackOrientation.Horizontal };
				// The negative top margin pulls the icon and text up by 8 units inside the 55-unit
				// logo row.
				stackLayout.Margin = new Thickness(0, -8, 0, 0);
				stackLayout.Children.Add(iconControl);
				stackLayout.Children.Add(textLabel);
				stackLayout.HorizontalOptions = LayoutOptions.Fill;
				stackLayout.VerticalOptions = LayoutOptions.Fill;
				stackLayout.BackgroundColor = backgroundColor;
				return stackLayout;
			}

			// Logo image view
			ColoredImage image = new ColoredImage();
			image.VerticalOptions = LayoutOptions.Center;
			image.HorizontalOptions = LayoutOptions.Start;
			image.Margin = ControlFactory.CreateThickness(20, 0, 0, 0);
			image.HeightRequest = ControlFactory.GetHeightInDevicePixels(24);
			image.Source = ImageSourceCreator.CreateAssetImageSource("logo_horizontal.png");
			image.ImageColor = Theme.AccentColor;
			return image;
		}

		/// <summary>
		/// UWP gets the bare menu grid; other platforms stack logo, separator and menu in a
		/// three-row grid.
		/// </summary>
		View CreateContent(NavigationPage pageData)
		{
			if (Device.RuntimePlatform == Device.UWP)
			{
				Grid menuGridUWP = CreateMenuGrid(pageData);
				return menuGridUWP;
			}

			BoxView separator = new BoxView();
			// The separator is the foreground colour at 20% of its alpha, one unit high.
			separator.BackgroundColor = Theme.ForegroundColor.MultiplyAlpha(0.2);
			separator.HeightRequest = 1;

			Grid menuGrid = CreateMenuGrid(pageData);
			menuGrid.Margin = new Thickness(0, 12, 0, 0);

			// Setup grid for the three controls
			Grid grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
			grid.HorizontalOptions = LayoutOptions.Fill;
			grid.VerticalOptions = LayoutOptions.Fill;
			// A fixed 55-unit logo row, an auto-height separator row, and a star menu row that
			// fills the rest.
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(55) }); // Image
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }); // Separator
			grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }); // Menu

			grid.Children.Add(CreatePaneLogo(), 0, 1, 0, 1);
			grid.Children.Add(separator, 0, 1, 1, 2);
			grid.Children.Add(menuGrid, 0, 1, 2, 3);

			return grid;
		}

		void HideMaster()
		{
			_flyoutPage.IsPresented = false;
		}


		/// <summary>
		/// The flyout closes before navigating; exceptions from ReplaceRoot, such as
		/// FileNotFoundException for a missing group, are caught and dropped because this async
		/// void handler has no caller to receive them.
		/// </summary>
		async void HandleHomeButtonClick(string pageName)
		{
			HideMaster();

			try
			{
				await App.Current.DetailPage.ReplaceRoot(pageName);
			}
			catch
			{
			}
		}

		void HandleAccountButtonClick()
		{
			HideMaster();

			try
			{
				App.Current.GoToLoginPage();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Uses the Page overload, which clears the detail page's root file name, so a later
		/// ReplaceRoot by name always builds and pushes a new root.
		/// </summary>
		async void HandleSettingsButtonClick()
		{
			HideMaster();

			try
			{
				await App.Current.DetailPage.ReplaceRoot(App.Current.SettingsPage);
			}
			catch
			{
			}
		}

		void HandleHideMasterRequested(object sender, EventArgs e)
		{
			HideMaster();
		}
	}
}
