/*
 * Builds the side menu shown inside a FlyoutPage from an AlveMex NavigationPage description. The
 * menu has a header, a separator, and a grid with an optional group list, one button per menu
 * item, and optional account and settings buttons. SetMenuContent wraps GetMasterMenuContent in a
 * ScrollView, and GetTable fills the grid and the MenuItems list of page keys at the same time, in
 * the same order. Every click path first closes the flyout and then asks the app navigator to act,
 * discarding any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using AlveMex.Data;
using AlveMex.App;
using AlveMex.Data.Translations;
using Xamarin.Forms.Extended;

sealed class SideMenuPage : ContentPage
{
	/// <summary>
	/// Kept from the constructor so every click handler can close the flyout by clearing
	/// IsPresented.
	/// </summary>
	FlyoutPage fp;
	/// <summary>
	/// Page keys in the order GetTable adds them: group entries as "Groups/" plus the group name,
	/// then each menu item's Page value.
	/// </summary>
	List<string> menuitems;
	public SideMenuPage(FlyoutPage fp)
	{
		this.fp = fp;
		Title = "  ";
		BackgroundColor = Color.Transparent;
		Padding = LayoutHelpers.GetThickness(0, 10, 0, 0);

		PageRegistry.UpdatePage(this);
	}
	public List<string> MenuItems { get => menuitems; set => menuitems = value; }

	public void ShowPlaceholder()
	{
		Content = new BoxView();
	}

	public void SetMenuContent(AlveMex.Data.NavigationPage np)
	{
		// Only on iOS is the page icon replaced with the close glyph.
		if (Device.RuntimePlatform == "iOS")
			IconImageSource = FontIcons.ToFontIconSource(FontSymbol.Close);

		Content = new ScrollView
		{
			Content = GetMasterMenuContent(np)
		};
	}

	public void HandleSelection(string fontfamily)
	{

	}

	private Grid GetTable(AlveMex.Data.NavigationPage np)
	{
		// A fresh list on each call, so calling SetMenuContent again does not keep keys from the
		// previous build.
		MenuItems = new List<string>();
		var g = new Grid
		{
			ColumnSpacing = 0,
			RowSpacing = 0,
			HorizontalOptions = LayoutOptions.Fill,
			VerticalOptions = LayoutOptions.Fill

		};

		// The group collection view and its "Groups/" keys are added only when IsGroupsVisible
		// equals BooleanEnum.False.
		if(np.IsGroupsVisible == BooleanEnum.False)
		{
			var collectionView = LayoutHelpers.GetCollectionView(48);
			collectionView.SelectionMode = SelectionMode.None;
			collectionView.BackgroundColor = Color.Transparent;

			collectionView.ItemClicked += CollectionView_ItemClicked;

			collectionView.ItemTemplate = BindingTemplates.GetDataTemplateLabel("DisplayName");
			collectionView.ItemsSource = Groups.Current.Collections;
			g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

			// Each row is added first, and the child is then placed from Count-1 to Count so it
			// lands in that new row. For example, after the third row is added, the child goes in
			// row 2 and spans one row.
			g.Children.Add(collectionView, 0, 1, g.RowDefinitions.Count - 1, g.RowDefinitions.Count);

			foreach (var grcol in Groups.Current.Collections)
			{
				this.MenuItems.Add("Groups/" + grcol.Name);
			}
		}

		foreach (var mi in np.MenuItems)
		{
			this.MenuItems.Add(mi.Page);

			// Each item gets its own Auto row, and its button is wired to the item's Page through
			// GetButton.
			g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

			g.Children.Add(GetButton(mi.Icon, mi.Title, mi.Page), 0, 1, g.RowDefinitions.Count-1, g.RowDefinitions.Count);
		}



		// This Star row takes the leftover height, which pushes the account and settings buttons
		// to the bottom of the grid.
		g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

		//account

		if (AlveMex.App.App.Current.Manager.GetAccountState() != AccountState.None && np.IsAccountVisible == BooleanEnum.False)
		{

			var n = LayoutHelpers.GetButton();
			n.Text = Translations.Get("Account");
			n.Icon = FontIcons.ToFontIconSource(FontSymbol.User);
			n.Clicked += NCompte_Clicked;

			g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

			g.Children.Add(n, 0, 1, g.RowDefinitions.Count-1, g.RowDefinitions.Count);
		}

		// paramètres

		if (np.IsSettingsVisible == BooleanEnum.False)
		{
			var n1 = LayoutHelpers.GetButton();
			n1.Text = Translations.Get("Settings");
			n1.Icon = FontIcons.ToFontIconSource(FontSymbol.Settings);
			n1.Clicked += N1_Clicked;

			g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });

			g.Children.Add(n1, 0, 1, g.RowDefinitions.Count - 1, g.RowDefinitions.Count);
		}
		return g;
	}

	private void CollectionView_ItemClicked(object sender, object e)
	{
		// Clicks on items that are not a GroupCollection are ignored.
		if(e is GroupCollection gc)
		{
			NewPage("Groups/" + gc.Name);
		}
	}

	private ExtendedButton GetButton(string icon, string text, string page)
	{
		var button = LayoutHelpers.GetButton();
		button.Text = text;

		button.Icon = IconCodec.GetImageContent(icon);
		// The lambda captures this call's page argument, so each button opens its own page.
		button.Clicked += delegate { NewPage(page); };

		return button;
	}

	private View GetMasterMenuHeader()
	{
		// With no account, the header is the logo glyph plus a text label. Otherwise it is a
		// horizontal logo image tinted with the accent color.
		if (AppManagerBase.Current.GetAccountState() == AccountState.None)
		{
			var img = new IconAndTextControl { Icon = FontIcons.ToFontIconSource(FontSymbol.Logo), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center, TextColor = Theme.AccentColor , IconSize = 28, Margin = new Thickness(16, 0, 0, 2)};
			var label = new ExtendedLabel { Text = "The AlveMex", Margin = new Thickness(6, 4, 0, 0), HorizontalOptions = LayoutOptions.Start, VerticalOptions = LayoutOptions.Center,  FontSize = 18, TextColor = Theme.AccentColor, TextWrapping = TextWrapping.Wrap };

			if (Device.RuntimePlatform == "Android")
			{
				label.FontWeight = FontWeight.Medium;
			}
			else
			{
				label.FontWeight = FontWeight.Regular;
			}

			var logo = new StackLayout { Spacing = 0, Orientation = StackOrientation.Horizontal , Margin = new Thickness(0, -8, 0, 0)};
			logo.Children.Add(img);
			
			logo.Children.Add(label);
			logo.HorizontalOptions = LayoutOptions.Fill;
			logo.VerticalOptions = LayoutOptions.Fill;
			logo.BackgroundColor = Color.Transparent;
			return logo;
		}
		else
		{
			var logo = new ColoredImage() { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, Margin = LayoutHelpers.GetThickness(20,0,0,0), HeightRequest = LayoutHelpers.GetSize(24) };

			logo.Source = IconCodec.GetLocalImageContent("logo_horizontal.png");

			logo.ImageColor = Theme.AccentColor;

			return logo;
		}
	}
	private View GetMasterMenuContent(AlveMex.Data.NavigationPage np)
	{
		// On UWP only the table is returned, without a header or separator.
		if (Device.RuntimePlatform == "UWP")
		{
			return GetTable(np);
		}
		else
		{
			var separator = new BoxView { BackgroundColor = Theme.ForegroundColor.MultiplyAlpha(0.2), HeightRequest = 1 };
			var menus = GetTable(np);
			menus.Margin = new Thickness(0,12,0,0);
			var g = new Grid
			{
				ColumnSpacing = 0,
				RowSpacing = 0,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill

			};
			// The rows are a fixed 55-unit header, an Auto row for the one-unit separator, and a
			// Star row for the menu table.
			g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(55, GridUnitType.Absolute) });
			g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
			g.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
			g.Children.Add(GetMasterMenuHeader(), 0, 1, 0, 1);
			g.Children.Add(separator, 0, 1, 1, 2);
			g.Children.Add(menus, 0, 1, 2, 3);
			return g;
		}
	}

	/// <summary>
	/// The settings button goes through SearchNewPage, which shows settings on the app's main page.
	/// </summary>
	private void N1_Clicked(object sender, EventArgs e)
	{
		this.SearchNewPage();
	}
	private void NCompte_Clicked(object sender, EventArgs e)
	{
		this.MyAccount();
	}

	private async void NewPage(string title)
	{
		// The flyout is closed before navigation starts, so it is hidden even when the navigator
		// throws.
		fp.IsPresented = false;
		try
		{
			// This method is async void, so exceptions raised after the await are caught only by
			// the empty catch. Callers are never told that navigation failed.
			await AlveMex.App.App.Current.GetNavigator().NewPage(title);
		}
		catch { }
	}

	private async void SearchNewPage()
	{
		fp.IsPresented = false;
		try
		{
			await AlveMex.App.App.Current.GetNavigator().ShowSettings(AlveMex.App.App.Current.GetMainPage());
		}
		catch { }
	}

	private void MyAccount()
	{
		fp.IsPresented = false;
		try
		{
			// Unlike the other two paths, this one is synchronous and does not go through the
			// navigator.
			AlveMex.App.App.Current.NewAccount();
		}
		catch { }
	}
}
