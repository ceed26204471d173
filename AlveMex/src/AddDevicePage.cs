/*
 * Shows the list of supported device sources and, when one is tapped, runs the flow that discovers
 * and adds its devices. A static constructor builds the source list once, and the collection view
 * shows it through a shared icon converter and a per-row template. A tap goes to ItemClicked,
 * which may show notices, ask for a child type, or stop early, before it refreshes local addresses
 * and calls AddSourceAsync. AddSourceAsync shows a progress page whose token cancels discovery,
 * saves the devices it finds, attaches them to the page's group when there is one, and starts hub
 * services and pairing pages. When nothing is found it throws, and ItemClicked shows the message
 * in an alert.
 */
using AlveMex.App;
using AlveMex.Data;
using AlveMex.Data.Translations;
using AlveMex.Forms.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using App = AlveMex.App;
using Data = AlveMex.Data;

sealed class AddDevicePage : ContentPage
{
	/// <summary>
	/// Created once in the static constructor and shared by every row; the template passes it into
	/// the icon binding.
	/// </summary>
	static readonly IconValueConverter Converter;
	/// <summary>
	/// When null, found devices are still saved to the devices file but are not added to any group,
	/// and the rooms file is not saved.
	/// </summary>
	private readonly Data.Group _Group;
	private bool _DisplayDevices = true;

	public AddDevicePage(Data.Group group)
	{
		this.Title = Translations.Get("Add a device");
		this.Padding = LayoutHelpers.CreateThickness(0, 0, 0, 0);
		this.BackgroundColor = Xamarin.Forms.Color.Transparent;
		this._DisplayDevices = true;
		this.Content = this.CreateContent();
		// Only AddSourceAsync reads this field, so setting it after the content is built is
		// enough.
		this._Group = group;

		PageRegistry.UpdateControlPage(this);
	}

	static AddDevicePage()
	{
		// Stays false if reading the version string throws. When true, the GoogleCast source is
		// left out and LutronDevice receives the flag.
		bool is2 = false;
		try
		{
			if (AppInfo.VersionString.StartsWith("2"))
				is2 = true;
		}
		catch { }

		// The order of adds is the order the rows appear in the list.
		var l = new List<ISourceInfo>();
		l.Add(new Data.AlexaVoiceService());
		l.Add(new Data.AugustHomeClient());
		l.Add(new Data.EvolutionConnexClient());
		l.Add(new Data.InfinityTouchClient());
		l.Add(new Data.DenonDevice());
		l.Add(new Data.Directv());
		l.Add(new Data.DoorBird());
		l.Add(new Data.EcobeeThermostat());
		l.Add(new Data.Ewelink());
		l.Add(new Data.FghcClient());
		l.Add(new Data.GlobalCacheClient());
		if (!is2)
			l.Add(new Data.GoogleCast());
		l.Add(new Data.HeosClient());
		l.Add(new Data.HomeAssistant());
		l.Add(new Data.HomeSeerClient());
		l.Add(new Data.HoneywellDevice());
		l.Add(new Data.HubitatHub());
		l.Add(new Data.InsteonHub());
		l.Add(new Data.IntegraDevice());
		l.Add(new Data.IPCamera());
        l.Add(new Data.KasaClient());
        l.Add(new Data.KnxClient());
		l.Add(new Data.WebOSTV());
		l.Add(new Data.LifxClient());
		l.Add(new Data.HarmonyHub());
		l.Add(new Data.LutronDevice(is2));
		l.Add(new Data.MarantzDevice());			
		l.Add(new Data.MqttClient());
        l.Add(new Data.MyQGateway());
		l.Add(new Data.NetatmoClient());
		l.Add(new Data.NexiaClient());
		l.Add(new Data.OnkyoDevice());
		l.Add(new Data.Onvif());
		l.Add(new Data.LightifyClient());
		l.Add(new Data.HueBridge());
		l.Add(new Data.PioneerDevice());
		// TuyaClient is added twice, once with App set to TuyaSmartLife and once with the default,
		// so it shows as two separate rows.
		l.Add(new Data.TuyaClient() { App = TuyaApp.TuyaSmartLife });
		l.Add(new Data.SmartThingsHub());
		l.Add(new Data.Sonos());
        l.Add(new Data.TuyaClient());
        l.Add(new Data.Dlna());
        l.Add(new Data.VeraController());
        l.Add(new Data.WeMoDevice());
		l.Add(new Data.WinkHub());
		l.Add(new Data.YamahaDevice());
		l.Add(new Data.ZipatoClient());


		SourceInfos = l;
		Converter = new IconValueConverter();
	}

	/// <summary>
	/// Built once per process and used as the ItemsSource of every page instance.
	/// </summary>
	private static readonly List<ISourceInfo> SourceInfos;



	View CreateContent()
	{
		var list = LayoutHelpers.CreateCollectionView(44);
		list.SelectionMode = SelectionMode.None;
		list.BackgroundColor = Xamarin.Forms.Color.Transparent;
		// Selection is turned off, so taps reach ItemClicked instead of changing a selected item.
		list.ItemClicked += this.ItemClicked;

		list.ItemTemplate = CreateItemTemplate("Logo", "Description");
		list.ItemsSource = SourceInfos;
		list.Margin = LayoutHelpers.CreateThickness(0, 0, 0, 0);
		return list;
	}

	public DataTemplate CreateItemTemplate(string ImageName, string DescriptionName)
	{
		return new DataTemplate(() =>
		{
			var icon = LayoutHelpers.CreateIconAndTextControl();

			// The "." path binds the whole ISourceInfo object, so the converter chooses the icon
			// from the source itself.
			icon.SetBinding(IconAndTextControl.IconProperty, ".", BindingMode.Default, Converter);
			icon.SetBinding(IconAndTextControl.TextProperty, DescriptionName);
			icon.ShowIconAsMonochrome = false;
			icon.HeightRequest = 44;

			return icon;
		});
	}

	/// <summary>
	/// Nothing is pushed when the access check returns false. Because the method is async void,
	/// callers cannot await it.
	/// </summary>
	internal static async void OpenAddDevicePage(Data.Group group)
	{
		if (await App.App.Current.Manager.CanAccessPrivateFloorPlan())
		{
			await App.App.Current.Manager.PushPage(new AddDevicePage(group));
		}
	}

	async void ItemClicked(object sender, object item)
	{
		var source = item as ISourceInfo;
		var selected = source;

		// DisplayAlert returns true only for the first button, so the launcher opens only on
		// "Visit Website".
		if (selected is Data.KnxClient || selected is Data.MqttClient)
		{
			bool? visit = await App.App.Current.Manager.DisplayAlert(null, selected.Description + " devices are supported but at this time they must be configured with the AlveMex Designer.  The designer program can be downloaded from our website & installed on a Windows PC.", "Visit Website", "Close");

			if (visit == true)
			{
				await Launcher.OpenAsync("https://www.vendor.example/");
			}

			return;
		}

		if (selected is Data.NestClient)
		{
			bool? nestAccount = await App.App.Current.Manager.DisplayAlert(null, "Please choose the type of account you use to sign into & control your Nest devices.", "Nest Account", "Google Account");

			// True continues the add. False shows an apology, and null, for a dismissed alert,
			// just returns.
			if (nestAccount != true)
			{
				if (nestAccount == false)
				{
					await App.App.Current.Manager.DisplayAlert(null, "Sorry.  At this time, only Nest devices linked to a Nest account can be added to the AlveMex.  The app will not be able to add devices that are linked to a Google account.  Please check back for future updates.", null, "OK");
				}

				return;
			}
		}

		if (source is Data.ISourceChildTypes childTypes)
		{
			var title = childTypes.GetChildTypesMessage();

			// Keys are the child descriptions, so the action sheet's text choice maps back to a
			// child source.
			var ss = childTypes.GetChildTypes()
				.ToSafeDictionary
				(
					v => v.Description,
					v => v
				);

			var name = await this.DisplayActionSheet(title, "Cancel", null, ss.Keys.ToArray());

			// A dismissed sheet gives null, and "Cancel" is not a key, so both return. Otherwise
			// selected is replaced by the chosen child.
			if (name == null || !ss.TryGetValue(name, out selected))
			{
				return;
			}
		}

        if (selected is CasetaClient)
        {
            string version = AppInfo.VersionString;

            // The add is blocked only on UWP when the app version starts with "2".
            if (Xamarin.Forms.Device.RuntimePlatform == "UWP" && version != null && version.StartsWith("2"))
            {
                await App.App.Current.Manager.DisplayAlert(null, "Sorry, Lutron Caseta is not compatible with app version 2. Please download the version 3 from the store. Windows 10 version 1709 (OS build 16299) or newer is required.", null, "OK");
                return;
            }
        }

		Exception exception = null;

		try
		{
			await LocalAddressProvider.RefreshAsync();

			await this.AddSourceAsync(selected);
		}
		catch (TaskCanceledException) { }
		catch (Exception ex)
		{
			exception = ex;
		}

		if (exception != null)
		{
			await App.App.Current.Manager.DisplayAlert(null, exception.Message, null, "OK");
		}
	}

	internal async Task AddSourceAsync(Data.ISourceInfo source)
	{
		ProgressPage loading = new ProgressPage();

		// Cancelling the progress page sets this token and stops RefreshSourceAsync.
		CancellationToken token = loading.CancellationToken;

		await App.App.Current.Manager.PushPage(loading);

		try
		{
			try
			{
				DeviceUpdateResult result = await DeviceLoader.RefreshSourceAsync(source, token);

				if (result != null)
				{
					if (result.GetPairingPages().OfType<ManualSetup>().Any())
					{
						App.App.Current.GetNotifications().ShowManualSetupNotice();
					}

					if (this._Group != null)
					{
						foreach (var devices in result.GetGroups())
						{
							IEnumerable<string> names = null;

							// For HomeAssistant, names stays null, so every device is added.
							if (!(source is HomeAssistant))
								names = devices.OfType<DeviceGroup>().SelectMany(v => v.GetMembersArray());

							foreach (var g in devices)
							{
								// Skips a device of exactly type Device whose Id is a member of a
								// DeviceGroup in the same batch. Example: group G with members a
								// and b, plus devices a, b and c, adds G and c.
								if (!(g.GetType() == typeof(Data.Device) && names != null && names.Contains(g.Id)))
									this._Group.Devices.Add(new GroupDevice
									{
										DeviceName = g.Name,
										Device = g,
									});
							}
						}

						AppManagerBase.Current.SaveRoomsFileForNormal();
					}

					App.App.Current.Manager.SaveDevicesFileForNormal();

					CancellationToken hubToken = DeviceHub.GetInstance().GetCancellationToken();

					// Services and pairing pages use the hub's own token, not the progress page's
					// token.
					await Task.Run(() => DeviceHub.GetInstance().StartServices(hubToken));

					foreach (var context in result.GetPairingPages())
					{
						context.Start(hubToken);
					}

					await App.App.Current.Manager.PopPage();

					// Checked after the pop. The exception goes through the catch below and is
					// rethrown unless the token was cancelled.
					if (!result.GetGroups().Any())
					{
						if (!string.IsNullOrEmpty(result.GetFailMessage()))
							throw new Exception(result.GetFailMessage());
						else
							throw new Exception("Failed to find any new devices.  Please make sure they are powered on.");
					}
				}
			}
			catch (Exception)
			{
				// A cancelled discovery returns quietly, whatever exception it raised.
				if (token.IsCancellationRequested)
				{
					return;
				}

				throw;
			}
		}
		finally
		{
			// Runs on every exit path, including a cancelled or failed discovery.
			await App.App.Current.Manager.PopPage();
		}
	}

	async void DisplayMoreDevices()
	{
		// True only when "Visit Website" is chosen. Close or a dismissed alert does nothing.
		bool delete = (await App.App.Current.Manager.DisplayAlert(null, "More devices are supported but at this time they must be configured with the AlveMex Designer.  The designer program can be downloaded from our website & installed on a Windows PC.", "Visit Website", "Close") == true);

		if (delete)
		{
			Xamarin.Forms.Device.OpenUri(new Uri("https://www.vendor.example/"));
		}
	}
}
