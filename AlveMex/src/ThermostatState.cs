/*
 * Holds a thermostat's settings and schedule. It turns a JSON list of schedule periods into
 * minute-style offsets counted from Monday, and it names the current period with occupancy taken
 * into account. LoadSchedule must run before ScheduleTime, ResolveMode or ResetScheduleTime,
 * because those read the schedule it creates and the field is null until then. SetPeriod sets the
 * period and the next change time together; their setters are private, so they can change only
 * through it.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

sealed class ThermostatState
{
	private Schedule schedule;
	private String deviceID;
	private String deviceName;
	private String model;
	private String manufacturer;
	private String serialNumber;
	private String firmwareVersion;
	private String macAddress;
	private String heatSetpoint;
	private String coolSetpoint;
	private Boolean occupied;
	private String holdMode;
	private String fanMode;
	private String systemMode;
	private DateTime nextChangeTime;
	private String p;
	private String q;

	public ThermostatState()
	{
	}

	private Schedule getSchedule()
	{
		return this.schedule;
	}

	private void setSchedule(Schedule schedule)
	{
		this.schedule = schedule;
	}

	public String DeviceId()
	{
		return this.deviceID;
	}

	public void DeviceId(String deviceID)
	{
		this.deviceID = deviceID;
	}

	public DateTime ScheduleTime()
	{
		return this.getSchedule().getTime();
	}

	public String DeviceName()
	{
		return this.deviceName;
	}

	public void DeviceName(String deviceName)
	{
		this.deviceName = deviceName;
	}

	public String Model()
	{
		return this.model;
	}

	public void Model(String model)
	{
		this.model = model;
	}

	public String Manufacturer()
	{
		return this.manufacturer;
	}

	public void Manufacturer(String manufacturer)
	{
		this.manufacturer = manufacturer;
	}

	public String SerialNumber()
	{
		return this.serialNumber;
	}

	public void SerialNumber(String serialNumber)
	{
		this.serialNumber = serialNumber;
	}

	public String FirmwareVersion()
	{
		return this.firmwareVersion;
	}

	public void FirmwareVersion(String firmwareVersion)
	{
		this.firmwareVersion = firmwareVersion;
	}

	public String MacAddress()
	{
		return this.macAddress;
	}

	public void MacAddress(String macAddress)
	{
		this.macAddress = macAddress;
	}

	public String HeatSetpoint()
	{
		return this.heatSetpoint;
	}

	public void HeatSetpoint(String heatSetpoint)
	{
		this.heatSetpoint = heatSetpoint;
	}

	public String CoolSetpoint()
	{
		return this.coolSetpoint;
	}

	public void CoolSetpoint(String coolSetpoint)
	{
		this.coolSetpoint = coolSetpoint;
	}

	public Boolean Occupied()
	{
		return this.occupied;
	}

	public void Occupied(Boolean occupied)
	{
		this.occupied = occupied;
	}

	public String HoldMode()
	{
		return this.holdMode;
	}

	public void HoldMode(String holdMode)
	{
		this.holdMode = holdMode;
	}

	public String FanMode()
	{
		return this.fanMode;
	}

	public void FanMode(String fanMode)
	{
		this.fanMode = fanMode;
	}

	public String SystemMode()
	{
		return this.systemMode;
	}

	public void SystemMode(String systemMode)
	{
		this.systemMode = systemMode;
	}

	public DateTime NextChangeTime()
	{
		return this.nextChangeTime;
	}

	private void NextChangeTime(DateTime nextChangeTime)
	{
		this.nextChangeTime = nextChangeTime;
	}

	public String Period()
	{
		return this.p;
	}

	private void Period(String p)
	{
		this.p = p;
	}

	public String TemperatureUnit()
	{
		return this.q;
	}

	public void TemperatureUnit(String q)
	{
		this.q = q;
	}

	public String FormatTemperature(Double temperature)
	{
		// Non-Celsius values are truncated, not rounded: 72.9 becomes "72" and -0.5 becomes "0".
		// Celsius display passes the value to TemperatureConverter.FormatFahrenheitAsCelsius.
		if (!this.IsCelsius())
		{
			return ((Int32)temperature).ToString();
		}
		else
		{
			return TemperatureConverter.FormatFahrenheitAsCelsius(temperature);
		}
	}

	public String ResolveMode()
	{
		// Each of the four known periods reports Occupied or Unoccupied when the occupied flag is
		// set, and its own name otherwise: WakeOcc1 gives "Occupied" if occupied, else "Wake". Any
		// other period name is returned unchanged.
		switch (this.getSchedule().getPeriod())
		{
			case "WakeOcc1":
				if (this.Occupied())
				{
					return "Occupied";
				}
				return "Wake";
			case "LeaveUnocc1":
				if (this.Occupied())
				{
					return "Unoccupied";
				}
				return "Leave";
			case "ReturnOcc2":
				if (this.Occupied())
				{
					return "Occupied";
				}
				return "Return";
			case "SleepUnocc2":
				if (this.Occupied())
				{
					return "Unoccupied";
				}
				return "Sleep";
			default:
				return this.getSchedule().getPeriod();
		}
	}

	public Boolean IsCelsius()
	{
		// This is an exact, case-sensitive match; any other unit, including null, is treated as
		// not Celsius.
		return this.TemperatureUnit() == "Celsius";
	}

	public void LoadSchedule(JObject result)
	{
		List<SchedulePeriod> transitions = new List<SchedulePeriod>();
		// A null result, or a schedulePeriods entry that is missing or not an array, yields an
		// empty schedule, which is still stored.
		JArray schedulePeriods = result?["schedulePeriods"] as JArray;
		if (schedulePeriods != null)
		{
			// Each weekday after Monday adds another 1440 to the offset, from 0 for Monday up to
			// 8640 for Sunday.
			Int32 daysInWeek = 1440;
			foreach (JToken schedulePeriod in schedulePeriods)
			{
				String day = (String)schedulePeriod["day"];
				String periodType = (String)schedulePeriod["periodType"];
				Int32 startTime = (Int32)schedulePeriod["startTime"];
				// Cancelled periods are skipped entirely and never reach the schedule.
				if ((Boolean)schedulePeriod["isCancelled"] == false)
				{
					Int32 time = 0;
					// A day name outside Monday to Sunday, or a missing day, matches no case and
					// keeps offset 0, the same as Monday.
					switch (day)
					{
						case "Monday":
							time = 0;
							break;
						case "Tuesday":
							time = 1 * daysInWeek;
							break;
						case "Wednesday":
							time = 2 * daysInWeek;
							break;
						case "Thursday":
							time = 3 * daysInWeek;
							break;
						case "Friday":
							time = 4 * daysInWeek;
							break;
						case "Saturday":
							time = 5 * daysInWeek;
							break;
						case "Sunday":
							time = 6 * daysInWeek;
							break;
					}
					// startTime counts in steps of 15: Tuesday with startTime 24 gives 1440 + 15 ×
					// 24 = 1800.
					time += 15 * startTime;
					SchedulePeriod period = new SchedulePeriod();
					period.setPeriod(periodType);
					period.setTime(time);
					transitions.Add(period);
				}
			}
		}
		this.setSchedule(new Schedule(transitions, DayOfWeek.Monday));
	}

	public void ResetScheduleTime()
	{
		// Uses local time, not UTC.
		this.getSchedule().setTime(DateTime.Now);
	}

	public void SetPeriod(String period, String nextChange)
	{
		this.Period(period);
		// An empty or unparsable nextChange leaves NextChangeTime at DateTime.MaxValue.
		if (!String.IsNullOrEmpty(nextChange))
		{
			if (DateTime.TryParse(nextChange, out DateTime dateTime))
			{
				DateTime now = DateTime.Now;
				// Only the time of day is kept, and it is placed on today's date. A time already
				// past moves to tomorrow, so at 18:00 a value of "07:30" yields 07:30 the next
				// day; a time equal to now stays today.
				DateTime changeTime = now.Date + dateTime.TimeOfDay;
				if (changeTime < now)
				{
					changeTime = changeTime.AddDays(1);
				}
				this.NextChangeTime(changeTime);
				return;
			}
		}
		this.NextChangeTime(DateTime.MaxValue);
	}
}
