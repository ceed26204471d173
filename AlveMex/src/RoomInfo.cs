/*
 * Reads one entry from a JSON object: its id, its name and, when "rooms" is an array, a map of
 * room id to setpoint temperature, otherwise null.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using AlveMex.Data;

internal sealed class RoomInfo
{
	readonly int id;
	readonly string title;
	readonly System.Collections.Generic.Dictionary<string, double> rooms;

	public RoomInfo (JObject data)
	{
		id = (int)data["id"];
		title = (string)data["name"];
		rooms = (data["rooms"] is JArray roomData) ? roomData.ToSafeDictionary (s => (string)s["id"], i => (double)i["therm_setpoint_temperature"]) : null;

		// A missing or empty name is replaced by a mode label chosen by id; id 2 and ids outside 0
		// to 4 keep the empty name.
		if (string.IsNullOrEmpty(Name())) {
			switch (Id ()) {
			case 2:
				break;
			case 1:
				title = ThermostatModeLabels.Night ();
				break;
			case 3:
				title = ThermostatModeLabels.ComfortPlus ();
				break;
			case 4:
				title = ThermostatModeLabels.Eco ();
				break;
			case 0:
				title = ThermostatModeLabels.Comfort ();
				break;
			}
		}
	}

	internal int Id () => id;

	internal string Name () => title;

	internal System.Collections.Generic.Dictionary<string, double> RoomSetpoints () => rooms;
}
