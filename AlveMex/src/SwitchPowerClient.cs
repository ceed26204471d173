/*
 * Keeps the latest Status value reported by a UPnP SwitchPower1 service and sends it SetTarget
 * actions. OnNotification stores an element's text only when the element is named Status, and
 * GetCancellationToken returns that text, which is null before any arrives. SetTargetAsync wraps
 * its value as newTargetValue for InvokeActionAsync.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// UPNP SwitchPower1 client.
/// </summary>
internal sealed class SwitchPowerClient : UpnpServiceClient
{
	#region Fields (1)

	private string status;

	#endregion Fields

	#region Constructors (1)

	/// <summary>
	/// Creates a client instance.
	/// </summary>
	public SwitchPowerClient(AlveMex.Net.Upnp.Data.Device Device) : base(Device, "urn:upnp-org:serviceId:SwitchPower1")
	{
	}

	#endregion Constructors

	#region Methods (4)

	public new string GetCancellationToken()
	{
		return status;
	}

	private void SetStatus(string Value)
	{
		status = Value;
	}

	protected override void OnNotification (string svcid, XmlReader rdr)
	{
		// The name is read first because ReadElementContentAsString moves the reader past the
		// element.
		string elname = rdr.Name;
		string val = rdr.ReadElementContentAsString();

		if (elname == "Status") {
			SetStatus(val);
		}
	}

	public async Task SetTargetAsync(string a, CancellationToken b)
	{
		Dictionary<string, object> args = new Dictionary<string, object> { { "newTargetValue", a } };
		await InvokeActionAsync("SetTarget", args, b);
	}

	#endregion Methods
}
