/// <summary>
/// Derives wind_direction from the wind_bearing attribute and supplies unit strings for
/// temperature, wind speed and pressure to the base handler.
/// </summary>
internal sealed class WeatherAttributes : ActionHandlerBase
{
	public WeatherAttributes(string id)
		: base(id)
	{
	}

	/// <summary>
	/// The trailing N lets bearings near 360 map back to north.
	/// </summary>
	private static readonly string[] _windDirections = new string[]
	{
		"N",
		"NE",
		"E",
		"SE",
		"S",
		"SW",
		"W",
		"NW",
		"N",
	};

	private string WindDirectionFromDegrees(double? deg)
	{
		if (!deg.HasValue)
		{
			return null;
		}
		string result = string.Empty;

		// Assuming 45 degree steps in the calculation
		int index = (int)((deg.Value + 23.0) / 45.0);
		if (index < _windDirections.Length)
		{
			result = _windDirections[index];
		}

		return result;
	}

	protected override bool TryGetObject(string key, out object result)
	{
		if (key == "wind_direction")
		{
			result = WindDirectionFromDegrees((double?)GetAttributes()["wind_bearing"]);
			return true;
		}

		result = null;
		return false;
	}

	protected override bool TryGetString(string key, out string format)
	{
		switch (key)
		{
		case "pressure":
			format = " ";
			return true;

		case "temperature":
			format = GetUnitSettings().GetTemperatureUnit();
			return true;

		case "wind_speed":
			format = GetUnitSettings().GetSpeedUnit();
			return true;

		default:
			{
				format = null;
				return false;
			}
		}
	}
}
