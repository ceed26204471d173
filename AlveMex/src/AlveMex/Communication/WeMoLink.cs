/*
 * Keeps a bridge device, found over UPnP by the UDN in its data, in step with the variables bound
 * to it. PrepareConnect resolves the current location URI, and Connect reads from it. The first
 * Connect loads the device description once, builds the BelkinBridgeService subscription and hooks
 * its status events. Every Connect then fetches the device list and pushes its capability values
 * into the variables. PrepareWorker subscribes for notifications, and both incoming events and
 * writes from the view pass through UpdateRemote, which maps capability ids to the power and
 * brightness attributes. GetAutoGenObjects turns the cached device list into device and group
 * objects.
 */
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
	public WeMoLink(AlveMex.Data.WeMoLink data) : base(data, new WeMoLinkVariableGenerator())
	{
		// Dispose removes a handler built from the same method on the same instance, so the two
		// registrations pair up.
		UpnpLocations.AddLocationChangedHandler(GetUdn(), new EventHandler<System.Uri>(HandleDidChange));
	}
	#endregion

	#region Properties
	/// <summary>
	/// Stays null until the first Connect has loaded the description; it is then reused across
	/// reconnects.
	/// </summary>
	private BelkinBridgeService subscription;
	/// <summary>
	/// The latest list read from the gateway. PrepareWorker and SetVariableFromView read it here,
	/// and GetAutoGenObjects reads it through the source instance.
	/// </summary>
	private DeviceList deviceTree;
	private System.Uri controlUri;
	/// <summary>
	/// Set only after the status handler is attached, so reconnects do not build a second
	/// subscription that would deliver every update twice.
	/// </summary>
	private bool descriptionLoaded;

	private BelkinBridgeService GetSubscription()
	{
		return subscription;
	}

	private void SetSubscription(BelkinBridgeService value)
	{
		subscription = value;
	}

	public AlveMex.Data.WeMoLink GetWeMoLinkData()
	{
		return Data as AlveMex.Data.WeMoLink;
	}

	internal DeviceList GetDeviceTree()
	{
		return deviceTree;
	}

	private void SetDeviceTree(DeviceList value)
	{
		deviceTree = value;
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
			// Reads the URI stored by PrepareConnect, so it is null until that has run.
			return NetworkInformation.IsAccessible(GetDeviceUri(), false);
		}
	}
	#endregion

	#region Methods
	public string GetUdn()
	{
		return GetWeMoLinkData().UDN;
	}

	/// <summary>
	/// Two sources merge when their UDNs are equal.
	/// </summary>
	public override bool CanMerge(BaseDeviceSource source)
	{
		// The cast throws if the other source is not a WeMoLink.
		return GetUdn() == ((WeMoLink)source).GetUdn();
	}

	#region IDisposable implementation
	public override void Dispose()
	{
		// Remove notifications subscription:
		UpnpLocations.RemoveLocationChangedHandler(GetUdn(), new EventHandler<System.Uri>(HandleDidChange));
	}
	#endregion

	/// <summary>
	/// Stops work against the old location; the new URI is picked up the next time PrepareConnect
	/// runs.
	/// </summary>
	private void HandleDidChange(object sender, System.Uri location)
	{
		CancelCurrentTask();
	}

	private async Task ReadDescriptionAsync(System.Uri location, System.Threading.CancellationToken cancellationToken)
	{
		// Load device information:
		AlveMex.Net.Upnp.Data.Root desc = await UpnpLocations.GetRootData(location, cancellationToken);
		// Create subscriber:
		SetSubscription(new BelkinBridgeService(desc.RootDevice));
		GetSubscription().StatusChangeReceived += new EventHandler<StateEvent>(UpnpSubscriptions_DidReceiveNotification);
		descriptionLoaded = true;
	}

	protected override void PrepareConnect()
	{
		base.PrepareConnect();
		// Resolved again on every connect, so a location change takes effect on reconnect.
		SetDeviceUri(UpnpLocations.GetLocationUri(GetUdn()));
	}

	protected override async Task Connect(CancellationToken cancellationToken)
	{
		// Load device description if neccessary:
		if (!descriptionLoaded)
			await ReadDescriptionAsync(GetDeviceUri(), cancellationToken);
		// Read rules from gateway:
		GetSubscription().UpdateBaseUri(GetDeviceUri().GetBaseUri());
		SetDeviceTree(await GetSubscription().GetDeviceList(cancellationToken));
		RefreshState(GetDeviceTree());
	}

	protected override async Task DoWork (CancellationToken cancellationToken)
	{
		// The subscription renews its lease itself (UpnpServiceBase), so the worker only waits.
		await base.DoWork(cancellationToken);
	}

	protected override async Task Disconnect(CancellationToken cancellationToken)
	{
		if (GetSubscription() != null)
			await GetSubscription().Disconnect(cancellationToken);
	}

	internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
	{
		return new WeMoLinkVariable(data as AlveMex.Data.WeMoLinkVariable);
	}

	private void UpnpSubscriptions_DidReceiveNotification(object sender, StateEvent e)
	{
		UpdateRemote(e.DeviceID, e.CapabilityId, e.Value);
	}

	protected override async Task PrepareWorker(CancellationToken cancellationToken)
	{
		await base.PrepareWorker(cancellationToken);
		// Subscribing needs the subscription made by Connect, so this throws if no
		// description was ever loaded.
		await GetSubscription().Connect(GetDeviceUri().GetBaseUri(), cancellationToken);
		// Reapplies the values from the tree cached by Connect once the notification subscription
		// is active.
		if (GetDeviceTree() != null)
			RefreshState(GetDeviceTree());
	}

	/// <summary>
	/// Walks groups first, each followed by its members, then the ungrouped devices, so every entry
	/// in the list reaches the variables.
	/// </summary>
	private void RefreshState(DeviceList deviceList)
	{
		foreach (ItemContainer group in deviceList.GetGroups()) {
			RefreshState((DeviceInfo)group);	// [group]
			foreach (DeviceInfo member in group.Children) {
				RefreshState(member);	// [rule in group]
			}
		}
		foreach (DeviceInfo device in deviceList.GetDevices()) {
			RefreshState(device);	// [ungrouped]
		}
	}

	private void RefreshState(DeviceInfo device)
	{
		// Capabilities and values are parallel arrays paired by index. For example,
		// ["10006","10008"] with ["1","128:0"] sets power to "1" and brightness to "128". When the
		// lengths differ, a toast is shown and nothing is updated.
		if (device.Capabilities().Length == device.CapabilityValues().Length) {
			int n = device.Capabilities().Length;

			for (int i = 0; i < n; i++) {
				string cid = device.Capabilities()[i];
				string cval = device.CapabilityValues()[i];

				UpdateRemote(device.UniqueID(), cid, cval);
			}
		} else {
			DeviceService.Current.DisplayToast("Invalid capability id & value set");
		}
	}

	/// <summary>
	/// Capability ids other than the two handled here are ignored.
	/// </summary>
	private void UpdateRemote(string uid, string cid, string cval) {
		switch (cid) {
		case "10006":	// state
			UpdateRemote(uid, AlveMex.Data.WeMoLinkAttribute.power, cval);
			break;
		case "10008":	// brightness
			// Only the part before the first colon is kept, so "200:0" becomes "200"; a value with
			// no colon passes through whole.
			UpdateRemote(uid, AlveMex.Data.WeMoLinkAttribute.brightness, cval.Split(':')[0]);
			break;
		}
	}

	private void UpdateRemote(string uid, AlveMex.Data.WeMoLinkAttribute attribute, string cval) {
		// Every variable matching both the id and the attribute is set. The Cast throws if any
		// variable is not a WeMoLinkVariable.
		foreach (var d in Variables.Cast<WeMoLinkVariable>().Where(d => d.GetIdentifier() == uid && d.GetAttribute() == attribute)) {
			d.SetVariable(cval);
		}
	}

	private void UpdateRemoteAdj(string uid, AlveMex.Data.WeMoLinkAttribute attribute, string cval)
	{
		int level;
		// Only a value that parses to 1–255 also sets power to "1" locally; "0" or non-numeric
		// text updates brightness alone.
		if (attribute == AlveMex.Data.WeMoLinkAttribute.brightness && int.TryParse(cval, out level) && level > 0 && level <= 255) {
			// A brightness above zero also switches the device on.
			UpdateRemote(uid, AlveMex.Data.WeMoLinkAttribute.power, "1");
		}
		UpdateRemote(uid, attribute, cval);
	}


	/// <summary>
	/// Sends the value to the gateway first and only then mirrors it locally; an unsupported
	/// attribute throws before anything is sent. Groups are flagged "YES" so the gateway applies
	/// the action to the group.
	/// </summary>
	protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
	{
		WeMoLinkVariable item = (WeMoLinkVariable)variable;
		string isGroupAction = item.GetCategory() == AlveMex.Data.WeMoLinkCategory.group ? "YES" : "NO";
		AlveMex.Data.WeMoLinkAttribute attribute = item.GetAttribute();

		switch (attribute) {
		case AlveMex.Data.WeMoLinkAttribute.power:
			// State:
			await GetSubscription().SetDeviceStatus(isGroupAction, item.GetIdentifier(), "10006", value, cancellationToken);
			break;
		case AlveMex.Data.WeMoLinkAttribute.brightness:
			// Brightness:
			await GetSubscription().SetDeviceStatus(isGroupAction, item.GetIdentifier(), "10008", value, cancellationToken);
			break;
		default:
			throw new NotSupportedException();
		}
		// Runs only after the gateway call completes, so if that call throws, the local variables
		// are left unchanged.
		UpdateRemoteAdj(item.GetIdentifier(), item.GetAttribute(), value);
		if (item.GetCategory() == AlveMex.Data.WeMoLinkCategory.group) {
			// Apply value to group members:
			ItemContainer grp = GetDeviceTree().GetGroups().Where(gs => gs.UniqueID() == item.GetIdentifier()).FirstOrDefault();
			if (grp != null) {
				foreach (DeviceInfo r in grp.Children) {
					UpdateRemoteAdj(r.UniqueID(), item.GetAttribute(), value);
				}
			}
		}
	}

	/// <summary>
	/// Only entries whose capabilities include "10006" (state) are generated, and the list is read
	/// from the passed source rather than this instance. Each qualifying group member is added as
	/// its own device and also listed in MembersNew, and each group is added after its members.
	/// </summary>
	internal override Task<IEnumerable<Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
	{
		System.Collections.Generic.List<Device> devices = new List<Device>();
		AlveMex.Data.WeMoLink data = sourceData as AlveMex.Data.WeMoLink;
		DeviceList sourceTree = (source as WeMoLink).GetDeviceTree();

		foreach (DeviceInfo r in sourceTree.GetDevices()) {
			if (r.Capabilities().Contains("10006")) {
				DeviceBuilder swd = new DeviceBuilder(r.UniqueID());
				WemoDeviceLocals(data, swd, r, AlveMex.Data.WeMoLinkCategory.device);
				devices.Add(swd.Build());
			}
		}

		foreach (ItemContainer g in sourceTree.GetGroups()) {
			if (g.Capabilities().Contains("10006")) {
				GroupBuilder grp = new GroupBuilder(g.UniqueID());
				WemoDeviceLocals(data, grp, g, AlveMex.Data.WeMoLinkCategory.group);
				grp.MembersNew = new System.Collections.Generic.List<string>();

				foreach (DeviceInfo r in g.Children) {
					if (r.Capabilities().Contains("10006")) {
						grp.MembersNew.Add(r.UniqueID());
						DeviceBuilder swd = new DeviceBuilder(r.UniqueID());
						WemoDeviceLocals(data, swd, r, AlveMex.Data.WeMoLinkCategory.device);
						devices.Add(swd.Build());
					}
				}
				devices.Add(grp.Build());
			}
		}

		return Task.FromResult<IEnumerable<Device>>(devices);
	}

	/// <summary>
	/// Every generated object is a remote switch; it is also marked level-capable when its
	/// capabilities include "10008" (brightness).
	/// </summary>
	void WemoDeviceLocals(AlveMex.Data.WeMoLink data, AutoGenObject dev, DeviceInfo device, AlveMex.Data.WeMoLinkCategory category)
	{
		dev.Name = device.Name();
		dev.SwitchType = SwitchType.Remote;
		dev.IsSwitch = true;

		bool dimmable = Enumerable.Contains(device.Capabilities(), "10008");

		if (dimmable) {
			dev.IsSwitchLevel = true;
		}
	}
	#endregion
}
}
