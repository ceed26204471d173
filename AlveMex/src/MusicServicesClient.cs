/*
 * Client for a UPnP MusicServices service on a given device, built on UpnpServiceClient's action
 * calls. Each method sends one named action with its arguments and returns a single string from
 * the reply values.
 */
using System;
using System.Collections.Generic;

internal sealed class MusicServicesClient : UpnpServiceClient
{
	public MusicServicesClient (AlveMex.Net.Upnp.Data.Device device) : base(device, "urn:upnp-org:serviceId:MusicServices")
	{
	}

	protected override void OnUpdateState (string serviceId, System.Xml.XmlReader e)
	{
	}

	public async System.Threading.Tasks.Task<string> GetSessionId (DeviceBase3 service, MediaAccount account, System.Threading.CancellationToken cancellationToken)
	{
		// The session id is requested per service and account, keyed by the service's id and the
		// account's user name.
		var values = await InvokeActionAsync ("GetSessionId", new System.Collections.Generic.Dictionary<string, object> {
			{ "ServiceId", service.GetId () },
			{ "Username", account.GetUsername () }
		}, cancellationToken);

		return values ["SessionId"];
	}

	public new async System.Threading.Tasks.Task<string> SetCancellationToken (System.Threading.CancellationToken cancellationToken)
	{
		var values = await InvokeActionAsync ("ListAvailableServices", new System.Collections.Generic.Dictionary<string, object> {
		}, cancellationToken);

		return values ["AvailableServiceDescriptorList"];
	}
}
