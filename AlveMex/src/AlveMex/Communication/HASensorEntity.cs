/*
 * Supplies units and a derived battery level for Home Assistant sensors. The unit comes from
 * unit_of_measurement, except when the sensor is unavailable.
 */
namespace AlveMex.Communication
{
	using System;

	internal class HASensorEntity : HAEntity
	{
		public HASensorEntity(String entityId)
			: base(entityId) { }

		protected override Boolean TryGetUnit(String attribute, out String unit)
		{
			// While unavailable, every attribute reports a single-space unit, and returns true,
			// instead of falling through to the checks below.
			if (State == "unavailable")
			{
				unit = " ";
				return true;
			}
			if (attribute == "state")
			{
				var actualUnit = (String)Attributes?["unit_of_measurement"];
				if (actualUnit != null)
				{
					// Temperature sensor in F gives "°F" with an extra "°"
					unit = actualUnit.TrimStart('°');
					return true;
				}
				unit = null;
				return false;
			}
			unit = null;
			return false;
		}

		protected override Boolean TryGetCustomAttribute(String attribute, out Object value)
		{
			if (attribute == "battery_level")
			{
				// A battery-class sensor's own State is its battery level. Other sensors use their
				// battery_level attribute, which is null when absent.
				value = (String)Attributes?["device_class"] == "battery" ? State : (String)Attributes?["battery_level"];
				return true;
			}
			value = null;
			return false;
		}
	}
}
