/// <summary>
/// Discovers UPnP root devices over SSDP and returns those worth adding as new device sources.
/// Devices already registered are skipped, each new device's description is fetched and checked by
/// ShouldConsiderUpnpDevice, and rejected UDNs are remembered in a list that persists across calls
/// on the same instance.
/// </summary>
internal sealed class UpnpDeviceSource : SourceProvider
{
	readonly System.Collections.Generic.List<string> HassioSupervisorUDNs = new System.Collections.Generic.List<string> ();

	public async System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<AlveMex.Data.BaseDeviceSource>> GetDevicesAsync (System.Threading.CancellationToken cancellationToken)
	{
		// The linked source lets CancelAfter stop the search early while the caller's token still
		// applies.
		using (var all = System.Threading.CancellationTokenSource.CreateLinkedTokenSource (cancellationToken)) {

			cancellationToken = all.Token;

			var currentUDNs = new System.Collections.Generic.List<string> ();

			foreach (var s in AlveMex.Data.Devices.Current.Sources) {
				if (s is AlveMex.Data.UpnpRootDevice upnpSource)
					currentUDNs.Add (upnpSource.UDN);
			}

			var list = new System.Collections.Generic.List<AlveMex.Data.BaseDeviceSource> ();

			var provider = new SsdpSearcher ("upnp:rootdevice");

			async void DeviceFound (object sender, DeviceFoundArgs e)
			{
				try {
					if (currentUDNs.Contains (e.GetUDN ()) || HassioSupervisorUDNs.Contains (e.GetUDN ()))
						return;

					// A failure here or later in the handler is swallowed, which leaves that
					// device out of the result.
					var root = await UpnpDescriptionReader.GetRootAsync ((IDeviceEntry)e, cancellationToken);

					var rootDevice = root.RootDevice;

					if (ShouldConsiderUpnpDevice (rootDevice) && !DeviceFilters.IsDevice (rootDevice, "MiOS")) {
						var source = new AlveMex.Data.UpnpRootDevice ();

						source.DisplayName = rootDevice.FriendlyName;
						source.UDN = e.GetUDN ();

						// Handlers may run for several devices at once, so additions are locked.
						lock (list)
							list.Add (source);

						// Each call restarts the timer, so the search ends five seconds after the
						// latest accepted device unless cancelled sooner.
						all.CancelAfter (5000);
					} else
						lock (HassioSupervisorUDNs)
							HassioSupervisorUDNs.Add (e.GetUDN ());
				} catch {
				}
			}

			provider.DeviceFound += DeviceFound;

			await provider.SearchAsync (cancellationToken, 60);

			provider.DeviceFound -= DeviceFound;

			lock (list)
				return new System.Collections.Generic.List<AlveMex.Data.BaseDeviceSource> (list);
		}
	}

	static bool ShouldConsiderUpnpDevice (AlveMex.Net.Upnp.Data.Device device)
	{
		switch (device.DeviceType) {
		case "urn:schemas-upnp-org:device:BinaryLight:1":
		case "urn:schemas-upnp-org:device:DimmableLight:1":
			return true;
		case "urn:schemas-upnp-org:device:MediaRenderer:1":
		case "urn:schemas-upnp-org:device:MediaRenderer:2":
			// A renderer from one of these brands is rejected outright, and its embedded devices
			// are not examined.
			if (!DeviceFilters.IsDevice (device, "Denon") &&
				!DeviceFilters.IsDevice (device, "Marantz") &&
				!DeviceFilters.IsDevice (device, "Yamaha") &&
				!DeviceFilters.IsDevice (device, "Onkyo") &&
				!DeviceFilters.IsDevice (device, "Integra") &&
				!DeviceFilters.IsDevice (device, "Pioneer") &&
				!DeviceFilters.IsDevice (device, "Sonos") &&
				!DeviceFilters.IsDevice (device, "LG"))
				return true;
			break;
		default:
			// Other types qualify if any embedded device qualifies, checked recursively.
			if (device.Devices != null) {
				foreach (var d in device.Devices) {
					if (ShouldConsiderUpnpDevice (d))
						return true;
				}
			}
			break;
		}

		return false;
	}
}
