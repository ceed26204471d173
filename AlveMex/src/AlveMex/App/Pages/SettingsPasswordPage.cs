/*
 * Shows a password prompt and records whether the typed text matched the manager's settings
 * password. Pressing OK compares the entry's text with App.Current.Manager.SettingsPassword; on a
 * match Authorized becomes true and the page is popped, so whoever pushed the page can read
 * Authorized afterwards.
 */
using AlveMex.App.Extensions;
using AlveMex.App.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;

namespace AlveMex.App.Pages
{
	class SettingsPasswordPage : DefaultContentPage
	{
		private Entry _passwordView;
		private StackLayout _stackPanel;

		public bool Authorized { get; private set; }

		public SettingsPasswordPage()
		{
			BackgroundColor = Color.Transparent;

			_passwordView = ControlFactory.CreateEntry(null);
			_passwordView.IsPassword = true;

			_stackPanel = new StackLayout { VerticalOptions = LayoutOptions.StartAndExpand, Padding = ControlFactory.CreateThickness(24), Spacing = ControlFactory.GetHeightInDevicePixels(24) };
			_stackPanel.Children.Add(_passwordView);

			_stackPanel.Children.Add(ControlFactory.CreateButton("OK", x =>
			{
				OnSaveButtonClick();
			}));

			// Stays false until a matching password is entered; nothing in this class sets it
			// back.
			Authorized = false;
			Title = "Enter Settings Password";
			Content = new ScrollView { VerticalOptions = LayoutOptions.Start, Content = _stackPanel };
		}

		protected async void OnSaveButtonClick()
		{
			try
			{
				if (_passwordView.Text == App.Current.Manager.SettingsPassword)
				{
					Authorized = true;
					// Authorized is set before popping, so it is already true once the page is
					// gone.
					await App.Current.Manager.PopPage();
				}
				else
				{
					await App.Current.Manager.DisplayAlert("Authorization Error", "Incorrect password entered.", null, "OK");
				}
			}
			catch
			{
				// Any exception from the comparison, the pop or the alert ends up here and shows
				// this alert instead.
				await App.Current.Manager.DisplayAlert("Connect Error", "Failed to connect.  Please check your credentials.", null, "OK");
			}
		}
	}
}
