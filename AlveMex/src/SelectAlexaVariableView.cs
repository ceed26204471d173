/*
 * Builds a list where each item becomes a 44-high grid row: a 24x24 icon badge in a fixed 57-wide
 * column and the item's display name in the remaining width, covered by a transparent button
 * spanning the row. Pressing a row raises ItemSelected with that row's item. An optional stop row
 * appears only when stop text was given at construction, and it raises Tapped with empty args.
 * Each SetItems call builds a new grid and replaces the content. A separate builder turns a device
 * into an AlexaVariable named after it.
 */
using AlveMex.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

sealed class ItemListView : ContentView
{
	public event EventHandler Tapped;
	public event EventHandler<INameAndIcon> ItemSelected;

	/// <summary>
	/// Null or empty leaves out the stop row; it is read only inside SetItems and is set only by
	/// the constructor.
	/// </summary>
	string StopButtonText;

	public ItemListView(string s = null)
	{
		StopButtonText = s;
	}

	public void SetItems(IEnumerable<INameAndIcon> Items)
	{
		var g = new Grid()
		{
			ColumnSpacing = 0,
			RowSpacing = 0,
			HorizontalOptions = LayoutOptions.Fill,
			VerticalOptions = LayoutOptions.Fill,
		};
		g.ColumnDefinitions.Add(new ColumnDefinition() { Width = 57 });
		g.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

		if (Items != null)
		{
			foreach (var item in Items)
			{
				var iat = new IconAndTextControl()
				{
					Icon = IconCodec.GetResourceImageSource(item.Icon),
					IconSize = 18,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					TextColor = Color.White,
				};
				var containerForIAT = new ContentView()
				{
					Content = iat,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					WidthRequest = 24,
					HeightRequest = 24,
					BackgroundColor = Theme.AccentColor.MultiplyAlpha(1),
				};
				var nameLabel = new ExtendedLabel()
				{
					FontSize = 15,
					Text = item.DisplayName,
					TextColor = Theme.ForegroundColor,
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.Center,
				};
				var b = new FlatButton()
				{
					HorizontalOptions = LayoutOptions.Fill,
					VerticalOptions = LayoutOptions.Fill,
					CornerRadius = 0,
					BackgroundColor = Color.Transparent,
				};
				// Each foreach iteration has its own item variable, so each button reports the
				// item of its own row.
				b.Clicked += (sender, e) => OnItemSelected(item);
				// RowDefinitions.Count is the index of the row being filled, because its
				// definition is added only after its three children; for example, the third item
				// goes into row 2.
				g.Children.Add(containerForIAT, 0, 1, g.RowDefinitions.Count, g.RowDefinitions.Count + 1);
				g.Children.Add(nameLabel, 1, 2, g.RowDefinitions.Count, g.RowDefinitions.Count + 1);
				// Added last across both columns, so it sits above the badge and label and takes
				// taps on the whole row.
				g.Children.Add(b, 0, 2, g.RowDefinitions.Count, g.RowDefinitions.Count + 1);
				g.RowDefinitions.Add(new RowDefinition() { Height = 44 });
			}
		}

		if (!string.IsNullOrEmpty(StopButtonText))
		{
			var stopButton = LayoutHelpers.GenerateStopButton();
			stopButton.Text = StopButtonText;
			stopButton.Icon = FontIcons.ToFontIconSource(FontSymbol.Rst_Stop);
			stopButton.ShowIconAsMonochrome = false;
			stopButton.Clicked += StopButton_TouchUpInside;
			// The stop row follows the items, or is row 0 when Items is null or empty.
			g.Children.Add(stopButton, 0, 2, g.RowDefinitions.Count, g.RowDefinitions.Count + 1);
			g.RowDefinitions.Add(new RowDefinition() { Height = 44 });
		}

		this.Content = g;
	}

	void Cancel(EventArgs args)
	{
		Tapped?.Invoke(this, args);
	}

	void OnItemSelected(INameAndIcon item)
	{
		ItemSelected?.Invoke(this, item);
	}

	void StopButton_TouchUpInside(object sender, EventArgs e)
	{
		Cancel(EventArgs.Empty);
	}

}

sealed class AlexaVariableBuilder : DeviceVariableBuilder
{
	protected override BaseDeviceVariable CreateScene(AlveMex.Data.Device device)
	{
		// Only the device's name is carried into the new variable.
		return new AlexaVariable { DeviceName = device.Name };
	}
}
