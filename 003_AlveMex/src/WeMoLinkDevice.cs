using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using AlveMex.Data;

/// <summary>
/// Belkin WeMo Link device.
/// </summary>
internal sealed class WeMoLinkDevice : ApplicationContext, ISubscriberHost
{
	#region Constructors
	/// <summary>
	/// Creates a device instance.
	/// </summary>
	public WeMoLinkDevice(WeMoLink Device) : base(Device, new WeMoLinkHomeMgrSubscriber())
	{
		// Change notifications are keyed by UDN; Dispose unsubscribes with a new delegate over the
		// same method, which compares equal to this one.
		UpnpRegistry.Subscribe(GetUdn(), new DidChangeHandler(HandleDidChange));
	}
	#endregion

	#region Properties
	private WeMoBridgeSubscription mUpnpSubscriptions;
	private DeviceList home;
	private System.Uri controlUri;
	private bool descriptionLoaded;

	private WeMoBridgeSubscription GetSubscription()
	{
		return mUpnpSubscriptions;
	}

	private void SetSubscription(WeMoBridgeSubscription value)
	{
		mUpnpSubscriptions = value;
	}

	public WeMoLink GetWeMoLinkData()
	{
		return Config as WeMoLink;
	}

	internal DeviceList GetDeviceTree()
	{
		return home;
	}

	private void SetDeviceTree(DeviceList value)
	{
		home = value;
	}

	internal System.Uri GetDeviceUri()
	{
		return controlUri;
	}

	private void SetDeviceUri(System.Uri value)
	{
		controlUri = value;
	}

	/// <summary>
	/// Gets whether device is accessible or not.
	/// </summary>
	protected override bool IsReachable
	{
		get {
			// The bridge counts as reachable only while its control URI resolves to a local
			// address.
			return LocalAddressProvider.IsLocalUri (GetDeviceUri(), false);
		}
	}
	#endregion

	#region Methods
	public string GetUdn()
	{
		return GetWeMoLinkData().UDN;
	}

	public override bool IsSameDevice(ApplicationContext d)
	{
		// The cast throws if the other context is not a WeMoLinkDevice.
		return GetUdn() == ((WeMoLinkDevice)d).GetUdn();
	}

	#region IDisposable implementation
	public override void Dispose()
	{
		// Remove notifications subscription:
		UpnpRegistry.Unsubscribe(GetUdn(), new DidChangeHandler(HandleDidChange));
	}
	#endregion

	private void HandleDidChange(object h, System.Uri E)
	{
		RecycleState();
	}

	private async Task ReadDescriptionAsync(System.Uri e, System.Threading.CancellationToken a)
	{
		// Load device information:
		AlveMex.Net.Upnp.Data.Root desc = await UpnpRegistry.GetDescriptionAsync(e, a);
		// Create subscriber:
		SetSubscription(new WeMoBridgeSubscription(desc.RootDevice));
		GetSubscription().AddStateChangedHandler(new EventHandler<WeMoLinkChangedEventArgs>(UpnpSubscriptions_DidReceiveNotification));
		// Set only after the subscription exists, so a failed description read is retried on the
		// next connect.
		descriptionLoaded = true;
	}

	protected override void OnConnected()
	{
		base.OnConnected();
		// The location is looked up again on every connect, since the bridge address may change
		// between connections.
		SetDeviceUri(UpnpRegistry.GetLocation(GetUdn()));
	}

	protected override async Task ConnectAsync(CancellationToken T)
	{
		// Load device description if neccessary:
		if (!descriptionLoaded)
			await ReadDescriptionAsync(GetDeviceUri(), T);
		// Read rules from gateway:
		GetSubscription().UpdateBaseUri(Upnp.CreateProxy(GetDeviceUri()));
		SetDeviceTree(await GetSubscription().GetRulesAsync(T));
		// Pushes the freshly read values to the remote variables straight away.
		RefreshState(GetDeviceTree());
	}

	protected override async Task RefreshStateAsync (CancellationToken a)
	{
		if (GetSubscription() != null)
			await GetSubscription().KeepAliveAsync(a);
	}

	protected override Task ShutdownAsync(CancellationToken a)
	{
		return Task.FromResult<int>(0);
	}

	internal override VariableBase CreateVariable(BaseDeviceVariable Local)
	{
		return new WeMoLinkItem(Local as WeMoLinkVariable);
	}

	private void UpnpSubscriptions_DidReceiveNotification(object h, WeMoLinkChangedEventArgs E)
	{
		UpdateRemote(E.DeviceID, E.Type, E.Value);
	}

	protected override async Task InitializeAsync(CancellationToken a)
	{
		await base.InitializeAsync(a);
		// Subscribing needs the subscription made by ConnectAsync, so this throws if no
		// description was ever loaded.
		await GetSubscription().SubscribeAsync(a);
		if (GetDeviceTree() != null)
			RefreshState(GetDeviceTree());
	}

	private void RefreshState(DeviceList s)
	{
		foreach (ItemContainer g in s.GetGroups()) {
			// Groups are refreshed before their members, so where they differ the member's own
			// value is the one that ends up shown.
			RefreshState((DeviceInfo)g);	// [group]
			foreach (DeviceInfo r in g.Children) {
				RefreshState(r);	// [rule in group]
			}
		}
		foreach (DeviceInfo l in s.GetDevices()) {
			RefreshState(l);	// [ungrouped]
		}
	}

	private void RefreshState(DeviceInfo e)
	{
		// Capability IDs and values are parallel arrays; if the lengths differ the pairs cannot be
		// trusted, so nothing is updated.
		if (e.Capabilities().Length == e.CapabilityValues().Length) {
			int n = e.Capabilities().Length;

			for (int i = 0; i < n; i++) {
				string cid = e.Capabilities()[i];
				string cval = e.CapabilityValues()[i];

				UpdateRemote(e.UniqueID(), cid, cval);
			}
		} else {
			DeviceHub.GetInstance().ShowToast("Invalid capability id & value set");
		}
	}

	private void UpdateRemote(string uid, string cid, string cval) {
		switch (cid) {
		case "10006":	// state
			UpdateRemote(uid, WemoChangeType.switchState, cval);
			break;
		case "10008":	// brightness
			// A brightness value may carry a second field after a colon; only the level before it
			// is used, so "128:0" yields "128".
			UpdateRemote(uid, WemoChangeType.deviceLevel, cval.Split((char)':')[0]);
			break;
		}
	}

	private void UpdateRemote(string uid, WemoChangeType ct, string cval) {
		// More than one variable can match the same ID and attribute, and every match gets the
		// value.
		foreach (var d in VisibleDevices.Cast<WeMoLinkItem>().Where(d => d.GetIdentifier() == uid && d.GetAttribute() == ct)) {
			d.UpdateRemote(cval);
		}
	}

	private void UpdateRemoteAdj(string uid, WemoChangeType ct, string cval)
	{
		int dlvl;
		// A level from 1 to 255 marks the device as on as well; zero or a value that does not
		// parse leaves the switch state alone.
		if (ct == WemoChangeType.deviceLevel && int.TryParse(cval, out dlvl) && dlvl > 0 && dlvl <= 255) {
			// A brightness above zero also switches the device on.
			UpdateRemote(uid, WemoChangeType.switchState, "1");
		}
		UpdateRemote(uid, ct, cval);
	}


	protected override async Task SetCapabilityAsync(VariableBase var, string val, CancellationToken a)
	{
		WeMoLinkItem item = (WeMoLinkItem)var;
		// The bridge needs to be told whether the ID names a group or a single bulb.
		string gval = item.GetCategory() == LinkItemCategory.Group ? "YES" : "NO";
		WemoChangeType wht = item.GetAttribute();

		switch (wht) {
		case WemoChangeType.switchState:
			// State:
			await GetSubscription().SetStateAsync(gval, item.GetIdentifier(), "10006", val, a);
			break;
		case WemoChangeType.deviceLevel:
			// Brightness:
			await GetSubscription().SetStateAsync(gval, item.GetIdentifier(), "10008", val, a);
			break;
		default:
			throw new NotSupportedException();
		}
		// The remote is updated locally from the value just sent rather than waiting for a
		// notification.
		UpdateRemoteAdj(item.GetIdentifier(), item.GetAttribute(), val);
		if (item.GetCategory() == LinkItemCategory.Group) {
			// Apply value to group members:
			ItemContainer grp = GetDeviceTree().GetGroups().Where(gs => gs.UniqueID() == item.GetIdentifier()).FirstOrDefault();
			if (grp != null) {
				foreach (DeviceInfo r in grp.Children) {
					// Group members get the same value locally, because a group command changes
					// them all.
					UpdateRemoteAdj(r.UniqueID(), item.GetAttribute(), val);
				}
			}
		}
	}

	internal override async Task<IEnumerable<Device>> GetDevicesAsync(BaseDeviceSource Plugin, ApplicationContext device, CancellationToken a)
	{
		System.Collections.Generic.List<Device> lst = new List<Device>();
		WeMoLink h = Plugin as WeMoLink;
		DeviceList hst = (device as WeMoLinkDevice).GetDeviceTree();

		foreach (DeviceInfo r in hst.GetDevices()) {
			// Only items with the on/off capability are listed; the dim capability alone is not
			// enough.
			if (r.Capabilities().Contains("10006")) {
				DeviceBuilder swd = new DeviceBuilder(r.UniqueID());
				WemoDeviceLocals(h, swd, r, WeMoLinkCategory.Rule);
				lst.Add(swd.CreateDevice());
			}
		}

		foreach (ItemContainer g in hst.GetGroups()) {
			if (g.Capabilities().Contains("10006")) {
				DeviceGroupBuilder grp = new DeviceGroupBuilder(g.UniqueID());
				WemoDeviceLocals(h, grp, g, WeMoLinkCategory.Group);
				grp.SetMemberNames(new System.Collections.Generic.List<string>());

				foreach (DeviceInfo r in g.Children) {
					if (r.Capabilities().Contains("10006")) {
						// Members become separate devices as well as being named in the group;
						// members without on/off are left out of both.
						grp.GetMemberNames().Add(r.UniqueID());
						DeviceBuilder swd = new DeviceBuilder(r.UniqueID());
						WemoDeviceLocals(h, swd, r, WeMoLinkCategory.Rule);
						lst.Add(swd.CreateDevice());
					}
				}
				lst.Add(grp.ToDevice());
			}
		}

		return lst;
	}

	void WemoDeviceLocals(WeMoLink h, DeviceDescriptor dev, DeviceInfo r, WeMoLinkCategory c)
	{
		dev.DisplayName = r.Name();
		dev.SensorKind = DeviceKind2.Remote;
		dev.Switch = true;

		// Dimming is offered only when the brightness capability is present.
		bool f = Enumerable.Contains(r.Capabilities(), "10008");

		if (f) {
			dev.SwitchLevel = true;
		}
	}
	#endregion
}
