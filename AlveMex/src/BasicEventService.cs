/*
 * Tracks a device's switch state and brightness from parsed event XML and sends SetBinaryState
 * actions through the inherited InvokeActionAsync. ParseNode fills both fields. SetBrightnessAsync
 * reads the stored state to decide whether to add a BinaryState entry, so its request depends on
 * the last parsed state.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using AlveMex.Net.Upnp.Data;

internal sealed class BasicEventService : UpnpServiceClient
{
	string _state;
	string _brightness;

	public BasicEventService(Device device) : base(device, "urn:Belkin:serviceId:basicevent1")
	{
	}

    public string GetCancellationToken()
    {
        return _state;
    }

    void State(string value)
    {
        _state = value;
    }

    public string GetDeviceUdn()
    {
        return _brightness;
    }

    void Brightness(string value)
    {
        _brightness = value;
    }

	protected override void ParseNode(string name, XmlReader r)
	{
        // Matches on the reader's current element name, lowercased, rather than on the name
        // argument, so case is ignored.
        var lowerName = r.Name.ToLower();

		// The content is read before the switch, so elements with any other name are consumed and
		// dropped.
		var value = r.ReadElementContentAsString();

		switch (lowerName)
		{
            case "brightness":
				Brightness(value);
				break;
			case "binarystate":
				// A value longer than one character keeps only the text before the first '|':
				// "1|x" stores "1", and "10" stays "10".
				if (value != null && value.Length > 1)
				{
					CorrectState(value.Split('|')[0]);
				}
				else
				{
					CorrectState(value);
				}
				break;
            case "insightparams":
				// Values of one character or fewer are ignored here and leave the state unchanged.
				if (value != null && value.Length > 1)
				{
					CorrectState(value.Split('|')[0]);
				}
				break;
		}
	}

	void CorrectState(string state)
	{
        // "8" is stored as "1"; every other value is stored unchanged.
        if (state == "8")
            {
                State("1");
            }
        else
            {
                State(state);
            }
		
	}

	public async Task SetBinaryStateAsync(string state, CancellationToken cancellation_token)
	{
		var data = new Dictionary<string, object>
		{
			{"BinaryState", state}
		};
		await InvokeActionAsync("SetBinaryState", data, cancellation_token);
	}
	
	public async Task SetBrightnessAsync(string p, CancellationToken cancellation_token)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
        // BinaryState is added only when the stored state differs from the target, which is "0"
        // for p "0" and "1" otherwise. With p "50" and a stored "0", the request sends BinaryState
        // "1" and brightness 50. With a stored "1", it sends brightness only.
        if (p == "0")
        {
            if (GetCancellationToken() != "0")
                data.Add("BinaryState", "0");
        }
        else
        {
            if (GetCancellationToken() != "1")
                data.Add("BinaryState", "1");
        }
        // int.Parse throws on non-numeric p before any action is sent.
        data.Add("brightness", int.Parse(p));

		await InvokeActionAsync("SetBinaryState", data, cancellation_token);
	}
}
