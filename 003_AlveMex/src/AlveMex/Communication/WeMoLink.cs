using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using AlveMex.AutoGen;
using AlveMex.AutoGen.Objects;
using AlveMex.Communication.Belkin;
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Upnp;

namespace AlveMex.Communication
{
/// <summary>
/// Belkin WeMo Link device.
/// </summary>
internal sealed class WeMoLink : BaseDeviceSource
{
	#region Constructors
	/// <summary>
	/// Creates a device instance.
	/// </summary>
	public WeMoLink(AlveMex.Data.WeMoLink Device) : base(Device, new WeMoLinkVariableGenerator())
	{
		// Change notifications are keyed by UDN; Dispose unsubscribes with a new delegate over the
		// same method, which compares equal to this one.
		UpnpLocations.AddLocationChangedHandler(GetUdn(), new EventHandler<System.Uri>(HandleDidChange));
	}
	#endregion

	#region Properties
	private BelkinBridgeService mUpnpSubscriptions;
	private DeviceList home;
	private System.Uri controlUri;
	private bool descriptionLoaded;

	private BelkinBridgeService GetSubscription()
	{
		return mUpnpSubscriptions;
	}

	private void SetSubscription(BelkinBridgeService value)
	{
		mUpnpSubscriptions = value;
	}

	public AlveMex.Data.WeMoLink GetWeMoLinkData()
	{
		return Data as AlveMex.Data.WeMoLink;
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
	protected override bool CanConnect
	{
		get {
			// The bridge counts as reachable only while its control URI resolves to a local
			// address.
			return NetworkInformation.IsAccessible(GetDeviceUri(), false);
		}
	}
	#endregion

	#region Methods
	public string GetUdn()
	{
		return GetWeMoLinkData().UDN;
	}

	public override bool CanMerge(BaseDeviceSource d)
	{
		// The cast throws if the other source is not a WeMoLink.
		return GetUdn() == ((WeMoLink)d).GetUdn();
	}

	#region IDisposable implementation
	public override void Dispose()
	{
		// Remove notifications subscription:
		UpnpLocations.RemoveLocationChangedHandler(GetUdn(), new EventHandler<System.Uri>(HandleDidChange));
	}
	#endregion

	private void HandleDidChange(object h, System.Uri E)
	{
		CancelCurrentTask();
	}

	private async Task ReadDescriptionAsync(System.Uri e, System.Threading.CancellationToken a)
	{
		// Load device information:
		AlveMex.Net.Upnp.Data.Root desc = await UpnpLocations.GetRootData(e, a);
		// Create subscriber:
		SetSubscription(new BelkinBridgeService(desc.RootDevice));
		GetSubscription().StatusChangeReceived += new EventHandler<StateEvent>(UpnpSubscriptions_DidReceiveNotification);
		// Set only after the subscription exists, so a failed description read is retried on the
		// next connect.
		descriptionLoaded = true;
	}

	protected override void PrepareConnect()
	{
		base.PrepareConnect();
		// The location is looked up again on every connect, since the bridge address may change
		// between connections.
		SetDeviceUri(UpnpLocations.GetLocationUri(GetUdn()));
	}

	protected override async Task Connect(CancellationToken T)
	{
		// Load device description if neccessary:
		if (!descriptionLoaded)
			await ReadDescriptionAsync(GetDeviceUri(), T);
		// Read rules from gateway:
		GetSubscription().UpdateBaseUri(GetDeviceUri().GetBaseUri());
		SetDeviceTree(await GetSubscription().GetDeviceList(T));
		// Pushes the freshly read values to the remote variables straight away.
		RefreshState(GetDeviceTree());
	}

	protected override async Task DoWork (CancellationToken a)
	{
		// The subscription renews its lease itself (UpnpServiceBase), so the worker only waits.
		await base.DoWork(a);
	}

	protected override async Task Disconnect(CancellationToken a)
	{
		if (GetSubscription() != null)
			await GetSubscription().Disconnect(a);
	}

	internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable Local)
	{
		return new WeMoLinkVariable(Local as AlveMex.Data.WeMoLinkVariable);
	}

	private void UpnpSubscriptions_DidReceiveNotification(object h, StateEvent E)
	{
		UpdateRemote(E.DeviceID, E.CapabilityId, E.Value);
	}

	protected override async Task PrepareWorker(CancellationToken a)
	{
		await base.PrepareWorker(a);
		// Subscribing needs the subscription made by Connect, so this throws if no
		// description was ever loaded.
		await GetSubscription().Connect(GetDeviceUri().GetBaseUri(), a);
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
			DeviceService.Current.DisplayToast("Invalid capability id & value set");
		}
	}

	private void UpdateRemote(string uid, string cid, string cval) {
		switch (cid) {
		case "10006":	// state
			UpdateRemote(uid, AlveMex.Data.WeMoLinkAttribute.power, cval);
			break;
		case "10008":	// brightness
			// A brightness value may carry a second field after a colon; only the level before it
			// is used, so "128:0" yields "128".
			UpdateRemote(uid, AlveMex.Data.WeMoLinkAttribute.brightness, cval.Split((char)':')[0]);
			break;
		}
	}

	private void UpdateRemote(string uid, AlveMex.Data.WeMoLinkAttribute ct, string cval) {
		// More than one variable can match the same ID and attribute, and every match gets the
		// value.
		foreach (var d in Variables.Cast<WeMoLinkVariable>().Where(d => d.GetIdentifier() == uid && d.GetAttribute() == ct)) {
			d.SetVariable(cval);
		}
	}

	private void UpdateRemoteAdj(string uid, AlveMex.Data.WeMoLinkAttribute ct, string cval)
	{
		int dlvl;
		// A level from 1 to 255 marks the device as on as well; zero or a value that does not
		// parse leaves the switch state alone.
		if (ct == AlveMex.Data.WeMoLinkAttribute.brightness && int.TryParse(cval, out dlvl) && dlvl > 0 && dlvl <= 255) {
			// A brightness above zero also switches the device on.
			UpdateRemote(uid, AlveMex.Data.WeMoLinkAttribute.power, "1");
		}
		UpdateRemote(uid, ct, cval);
	}


	protected override async Task SetVariableFromView(BaseDeviceVariable var, string val, CancellationToken a)
	{
		WeMoLinkVariable item = (WeMoLinkVariable)var;
		// The bridge needs to be told whether the ID names a group or a single bulb.
		string gval = item.GetCategory() == AlveMex.Data.WeMoLinkCategory.group ? "YES" : "NO";
		AlveMex.Data.WeMoLinkAttribute wht = item.GetAttribute();

		switch (wht) {
		case AlveMex.Data.WeMoLinkAttribute.power:
			// State:
			await GetSubscription().SetDeviceStatus(gval, item.GetIdentifier(), "10006", val, a);
			break;
		case AlveMex.Data.WeMoLinkAttribute.brightness:
			// Brightness:
			await GetSubscription().SetDeviceStatus(gval, item.GetIdentifier(), "10008", val, a);
			break;
		default:
			throw new NotSupportedException();
		}
		// The remote is updated locally from the value just sent rather than waiting for a
		// notification.
		UpdateRemoteAdj(item.GetIdentifier(), item.GetAttribute(), val);
		if (item.GetCategory() == AlveMex.Data.WeMoLinkCategory.group) {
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

	internal override Task<IEnumerable<Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource Plugin, BaseDeviceSource device, CancellationToken a)
	{
		System.Collections.Generic.List<Device> lst = new List<Device>();
		AlveMex.Data.WeMoLink h = Plugin as AlveMex.Data.WeMoLink;
		DeviceList hst = (device as WeMoLink).GetDeviceTree();

		foreach (DeviceInfo r in hst.GetDevices()) {
			// Only items with the on/off capability are listed; the dim capability alone is not
			// enough.
			if (r.Capabilities().Contains("10006")) {
				DeviceBuilder swd = new DeviceBuilder(r.UniqueID());
				WemoDeviceLocals(h, swd, r, AlveMex.Data.WeMoLinkCategory.device);
				lst.Add(swd.Build());
			}
		}

		foreach (ItemContainer g in hst.GetGroups()) {
			if (g.Capabilities().Contains("10006")) {
				GroupBuilder grp = new GroupBuilder(g.UniqueID());
				WemoDeviceLocals(h, grp, g, AlveMex.Data.WeMoLinkCategory.group);
				grp.MembersNew = new System.Collections.Generic.List<string>();

				foreach (DeviceInfo r in g.Children) {
					if (r.Capabilities().Contains("10006")) {
						// Members become separate devices as well as being named in the group;
						// members without on/off are left out of both.
						grp.MembersNew.Add(r.UniqueID());
						DeviceBuilder swd = new DeviceBuilder(r.UniqueID());
						WemoDeviceLocals(h, swd, r, AlveMex.Data.WeMoLinkCategory.device);
						lst.Add(swd.Build());
					}
				}
				lst.Add(grp.Build());
			}
		}

		return Task.FromResult<IEnumerable<Device>>(lst);
	}

	void WemoDeviceLocals(AlveMex.Data.WeMoLink h, AutoGenObject dev, DeviceInfo r, AlveMex.Data.WeMoLinkCategory c)
	{
		dev.Name = r.Name();
		dev.SwitchType = SwitchType.Remote;
		dev.IsSwitch = true;

		// Dimming is offered only when the brightness capability is present.
		bool f = Enumerable.Contains(r.Capabilities(), "10008");

		if (f) {
			dev.IsSwitchLevel = true;
		}
	}
	#endregion
}
}
