/*
 * Builds an ONVIF device editor whose "Device" choice is either a listed content source or
 * "Manual". The constructor fills the choice list and picks a default; IsVisible shows the URL
 * fields only in manual mode. Save runs ValidateAsync on the thread pool, which connects with the
 * entered credentials and can rewrite the stored URLs.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using AlveMex.Data;

internal sealed class ReachabilityEditor : DefaultEditor
{
	private CollectionForEditor devices = new CollectionForEditor();

	public ReachabilityEditor(Onvif onvif, ContentSource[] sources) : base(onvif)
	{
		// URNs of the ONVIF sources already registered; a source whose footer is among them does
		// not become the default.
		string[] urns = Devices.Current.Sources.OfType<Onvif>().Select(o => o.Urn).ToArray();
		onvif.Device = "Manual";
		// The default starts as "Manual" and becomes the description of the last source not yet
		// registered.
		foreach (ContentSource source in sources)
		{
			if (!urns.Contains(source.GetFooter()))
				onvif.Device = source.GetDescription();
			this.devices.Add(new CollectionForEditorItem(source.GetDescription(), source.GetSubtitle() + " (" + source.GetIcon() + ")", null));
		}
		this.devices.Add(new CollectionForEditorItem("Manual", "Manual", null));
	}

	internal Onvif EditedDevice()
	{
		return (Onvif)this.EditObject;
	}

	public override string Title { get { return "ONVIF"; } }
	public override CollectionForEditor GetItemsSource(string propertyName)
	{
		if (propertyName == "Device")
			return this.devices;
		return null;
	}

	/// <summary>
	/// Urn and DisplayName are always hidden; any property not named here keeps the incoming value.
	/// </summary>
	public override bool IsVisible(string property, bool value)
	{
		switch (property)
		{
			case nameof(Onvif.InternalUrl):
			case nameof(Onvif.ExternalUrl):
			case nameof(Onvif.ExternalRtspPort):
				return this.EditedDevice().Device == "Manual";
			case nameof(Onvif.Device):
				return true;
			case nameof(Onvif.Urn):
			case nameof(Onvif.DisplayName):
				return false;
		}
		return value;
	}

	public override async Task<bool> Save(System.Threading.CancellationToken token)
	{
		return await Task.Run(async () => await this.ValidateAsync(token));
	}

	/// <summary>
	/// Returns true when a connection succeeds; any failure is thrown rather than returned as
	/// false.
	/// </summary>
	public async Task<bool> ValidateAsync(System.Threading.CancellationToken token)
	{
		NetworkCredential credential;
		// Credentials are omitted only when both username and password are empty.
		if (string.IsNullOrEmpty(this.EditedDevice().Username) && string.IsNullOrEmpty(this.EditedDevice().Password))
			credential = null;
		else
			credential = new NetworkCredential { UserName = this.EditedDevice().Username, Password = this.EditedDevice().Password };

		string service;
		if (this.EditedDevice().Device == "Manual")
		{
			// The internal URL is tried first, and the external URL only when the internal one is
			// empty.
			service = !string.IsNullOrEmpty(this.EditedDevice().InternalUrl) ? this.EditedDevice().InternalUrl : this.EditedDevice().ExternalUrl;

			if (string.IsNullOrEmpty(service))
				throw new Exception("You must provide either an Internal or External URL.");

			try
			{
				await Connect(service, credential, token);
			}
			catch (Exception)
			{
				token.ThrowIfCancellationRequested();
				var d = new UriBuilder(service);
				d.Path = "/onvif/device_service";
				var t = d.Uri.AbsoluteUri;
				if (t != service)
				{
					await Connect(t, credential, token);
					this.EditedDevice().InternalUrl = t;
					this.EditedDevice().ExternalUrl = string.Empty;
				} else
					throw;
			}
		}
		else
		{
			await Connect(this.EditedDevice().Device, credential, token);
			this.EditedDevice().InternalUrl = this.EditedDevice().Device;
		}
		return true;
	}

	/// <summary>
	/// A connection counts as working when both Connect and GetServices finish without throwing.
	/// </summary>
	private async Task Connect(string Url, NetworkCredential Credental, System.Threading.CancellationToken Token)
	{
		Uri s = new Uri(Url);
		var sign = new OnvifDeviceClient();
		var handler = HttpClientFactory.CreateClient(false, true, s.Scheme == "https", null, true);
		await sign.Connect(handler, s, Credental, Token);
		var result = await sign.GetServices(Token);
	}
}
