/*
 * Presents a Home Assistant weather entity. It adds a compass wind direction derived from
 * wind_bearing and supplies units for pressure, temperature and wind speed. Temperature and wind
 * speed come from the shared unit system.
 */
namespace AlveMex.Communication
{
	using System;

	internal class HAWeatherEntity : HAEntity
	{
		/// <summary>
		/// Eight compass points at 45° steps. The trailing "N" catches bearings near 360 that round
		/// past NW.
		/// </summary>
		static readonly string[] WindDirections = new[] { "N", "NE", "E", "SE", "S", "SW", "W", "NW", "N" };

		public HAWeatherEntity(String entityId)
			: base(entityId) { }

		String GetWindDirection(Double? windBearing)
		{
			if (windBearing.HasValue)
			{
				var windDirection = String.Empty;
				// Adding 23 centres each 45° sector on its compass point. For example, 90 gives
				// (113 / 45) truncated to 2, which is "E", and 350 gives index 8, which is "N".
				var index = (Int32)((windBearing.Value + 23d) / 45d);
				// Bearings of 382 or more give an index past the table, and the method returns an
				// empty string.
				if (index < WindDirections.Length)
				{
					windDirection = WindDirections[index];
				}
				return windDirection;
			}
			return null;
		}

		protected override bool TryGetCustomAttribute(string attribute, out Object value)
		{
			if (attribute == "wind_direction")
			{
				value = GetWindDirection((Double?)Attributes["wind_bearing"]);
				return true;
			}
			value = null;
			return false;
		}

		protected override Boolean TryGetUnit(String attribute, out String unit)
		{
			switch (attribute)
			{
				case "pressure":
				{
					// For some reason the Pressure unit is null in HA (not supposed to be)
					unit = " ";
					return true;
				}
				case "temperature":
				{
					unit = UnitSystem.Temperature;
					return true;
				}
				case "wind_speed":
				{
					unit = UnitSystem.WindSpeed;
					return true;
				}
				default:
				{
					unit = null;
					return false;
				}
			}
		}
	}
}
