/*
 * Models a thermostat or valve from JSON status and room data. It derives the hold state and
 * effective setpoint, then writes the results into named component items. Configure must run
 * first, because battery conversion, hold-end rounding and UpdateHoldState all read the home info
 * and module it stores. ApplyStatus and ApplySetpoint copy JSON fields only when the device is
 * reachable, and ApplySetpoint also sets the active flag. UpdateHoldState then computes hold
 * state, end time and setpoint, and calls PublishValues, which does nothing until that flag is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

internal sealed class ThermostatDevice : DeviceBase4
{
	private readonly string id;
	private readonly IEnumerable<ComponentItem> items;
	private double setpointTemperature;
	private double? batteryPercent;
	private bool? boilerStatus;
	private string holdActivity;
	private string holdEndTime;
	private string holdState;
	private HomeInfo clock;
	private bool isHoldActive;
	private double temperature;
	private Module schedule;
	private DateTime lastUpdated;
	private long holdEndTicks;
	private string setpointMode;
	private double fallbackTemperature;
	private string[] activities;

	public ThermostatDevice(string id, ComponentItem[] items)
	{
		this.id = id;
		this.items = items;
	}

	internal string GetId()
	{
		return id;
	}
	public IEnumerable<ComponentItem> GetItems()
	{
		return items;
	}
	internal double GetSetpointTemperature()
	{
		return setpointTemperature;
	}
	private void SetSetpointTemperature(double value)
	{
		setpointTemperature = value;
	}
	internal double? GetBatteryPercent()
	{
		return batteryPercent;
	}
	private void SetBatteryPercent(double? value)
	{
		batteryPercent = value;
	}
	internal bool? GetBoilerStatus()
	{
		return boilerStatus;
	}
	private void SetBoilerStatus(bool? value)
	{
		boilerStatus = value;
	}
	internal string GetHoldActivity()
	{
		return holdActivity;
	}
	private void SetHoldActivity(string value)
	{
		holdActivity = value;
	}
	internal string GetHoldEndTime()
	{
		return holdEndTime;
	}
	private void SetHoldEndTime(string value)
	{
		holdEndTime = value;
	}
	internal string GetHoldState()
	{
		return holdState;
	}
	private void SetHoldState(string value)
	{
		holdState = value;
	}
	internal HomeInfo GetClock()
	{
		return clock;
	}
	private void SetClock(HomeInfo value)
	{
		clock = value;
	}
	internal bool IsHoldActive()
	{
		return isHoldActive;
	}
	private void SetIsHoldActive(bool value)
	{
		isHoldActive = value;
	}
	internal double GetTemperature()
	{
		return temperature;
	}
	private void SetTemperature(double value)
	{
		temperature = value;
	}
	internal Module GetSchedule()
	{
		return schedule;
	}
	private void SetSchedule(Module value)
	{
		schedule = value;
	}
	internal DateTime GetLastUpdated()
	{
		return lastUpdated;
	}
	private void SetLastUpdated(DateTime value)
	{
		lastUpdated = value;
	}
	internal long GetHoldEndTicks()
	{
		return holdEndTicks;
	}
	private void SetHoldEndTicks(long value)
	{
		holdEndTicks = value;
	}
	internal string GetSetpointMode()
	{
		return setpointMode;
	}
	private void SetSetpointMode(string value)
	{
		setpointMode = value;
	}
	internal double GetFallbackTemperature()
	{
		return fallbackTemperature;
	}
	private void SetFallbackTemperature(double value)
	{
		fallbackTemperature = value;
	}
	internal string[] GetActivities()
	{
		return activities;
	}
	private void SetActivities(string[] value)
	{
		activities = value;
	}

	/// <summary>
	/// Maps a raw battery level linearly onto 0–100 using a per-model range. For example, NRV level
	/// 2700 gives (2700-2200)/1000*100 = 50. Levels outside the range give results below 0 or above
	/// 100, and Math.Round rounds halves to even, so 42.5 becomes 42.
	/// </summary>
	private int ToBatteryPercent(double level)
	{
		double min, max;
		switch (GetSchedule().GetModelType())
		{
			case "NRV":
				min = 2200d;
				max = 3200d;
				break;
			case "NATherm1":
				min = 3000d;
				max = 4500d;
				break;
			default:
				min = 0d;
				max = 100d;
				break;
		}
		return (int)Math.Round((level - min) / (max - min) * 100d);
	}

	/// <summary>
	/// Returns the Unix time of now plus the home's default setpoint duration in minutes, pushed up
	/// to the next 5-minute boundary. For example, 10:02:30 becomes 10:05:00. A time already on a
	/// boundary still moves a full 5 minutes, because the remainder is zero and a whole step is
	/// added.
	/// </summary>
	internal long GetRoundedHoldEnd()
	{
		var step = TimeSpan.FromMinutes(5d);
		var end = DateTime.UtcNow.AddMinutes(GetClock().GetSetpointDefaultDuration());
		end = end.AddTicks(step.Ticks - end.Ticks % step.Ticks);
		return (long)UnixTime.ToUnixTimeUtc(end);
	}

	internal void Configure(HomeInfo home, Module module)
	{
		SetClock(home);
		SetSchedule(module);
	}

	/// <summary>
	/// True when the boiler contradicts the setpoint: on while the room is warmer than the
	/// setpoint, or off while it is colder. Equal temperatures or an unknown boiler status give
	/// false.
	/// </summary>
	internal bool IsBoilerMismatch()
	{
		if (GetBoilerStatus().HasValue)
		{
			bool boilerOn = GetBoilerStatus().Value;
			if (GetSetpointTemperature() < GetTemperature())
			{
				if (boilerOn)
				{
					return true;
				}
			}
			else if (GetSetpointTemperature() > GetTemperature() && !boilerOn)
			{
				return true;
			}
		}
		return false;
	}

	internal void ApplyStatus(JToken status)
	{
		// The cast throws if "reachable" is absent. When the device is unreachable, the boiler and
		// battery values keep their previous state.
		if ((bool)status["reachable"])
		{
			SetBoilerStatus((bool?)status["boiler_status"]);
			// A "full" state wins over any numeric level. Otherwise the level is converted, and
			// with neither present the battery value is cleared to null.
			if ((string)status["battery_state"] == "full")
			{
				SetBatteryPercent(100);
				return;
			}
			var level = (double?)status["battery_level"];
			if (level.HasValue)
			{
				SetBatteryPercent(ToBatteryPercent(level.Value));
				return;
			}
			SetBatteryPercent(null);
		}
	}

	internal void ApplySetpoint(JToken room)
	{
		if ((bool)room["reachable"])
		{
			// These casts throw if the temperature fields are missing, while a missing end time
			// becomes 0, which UpdateHoldState treats as no timed hold.
			SetTemperature((double)room["therm_measured_temperature"]);
			SetFallbackTemperature((double)room["therm_setpoint_temperature"]);
			SetSetpointMode((string)room["therm_setpoint_mode"]);
			SetHoldEndTicks(((long?)room["therm_setpoint_end_time"]).GetValueOrDefault());
			SetActivities(new[] { ThermostatModeLabels.Away(), ThermostatModeLabels.FrostGuard(), ThermostatModeLabels.Schedule() });
			// This flag is never cleared within this class, so once a reachable room is seen,
			// publishing stays enabled.
			SetIsHoldActive(true);
		}
	}

	/// <summary>
	/// A null temperature keeps the previous fallback setpoint; an endTime of 0 makes
	/// UpdateHoldState report no timed hold.
	/// </summary>
	internal void SetHold(string mode, double? temperature, long endTime)
	{
		SetSetpointMode(mode);
		if (temperature.HasValue)
		{
			SetFallbackTemperature(temperature.Value);
		}
		SetHoldEndTicks(endTime);
	}

	/// <summary>
	/// Finds the room with the given zone id in the active schedule, then its setpoint keyed by
	/// this module's id. It returns false and uses the fallback temperature when the room, the
	/// module id or the module's entry is missing. The name is empty only when the room or the
	/// module id is missing.
	/// </summary>
	private bool TryGetRoomSetpoint(int zoneId, out string name, out double setpoint)
	{
		string moduleId = GetSchedule().GetId();
		RoomInfo room = GetClock().GetActiveSchedule().GetRooms().Where(r => r.Id() == zoneId).FirstOrDefault();
		if (room != null && moduleId != null)
		{
			name = room.Name();
			if (!room.RoomSetpoints().TryGetValue(moduleId, out setpoint))
			{
				setpoint = GetFallbackTemperature();
				return false;
			}
			return true;
		}
		name = string.Empty;
		setpoint = GetFallbackTemperature();
		return false;
	}

	internal void UpdateHoldState()
	{
		if (!IsHoldActive())
		{
			return;
		}
		Schedule timetable = GetClock().GetActiveSchedule().GetTimetable();
		// The timetable is moved to the current time before its period end and slot label are read
		// below.
		timetable.UpdateForDate(DateTime.UtcNow);
		SetLastUpdated(timetable.GetPeriodEnd());
		if (GetHoldEndTicks() > 0L)
		{
			DateTime end = UnixTime.FromUnixTimeUtc(GetHoldEndTicks());
			SetHoldEndTime(end.ToLocalTime().ToString("t"));
			// A hold ending exactly at the current schedule period end counts as TemporaryHold;
			// any other end time is HoldUntil.
			SetHoldState(end == GetLastUpdated() ? "TemporaryHold" : "HoldUntil");
		}
		else
		{
			SetHoldEndTime(string.Empty);
			// With no end time, schedule mode means no hold, and every other mode is a permanent
			// hold.
			SetHoldState(GetSetpointMode() == "schedule" ? "NoHold" : "PermanentHold");
		}
		switch (GetSetpointMode())
		{
			case "schedule":
				// The current slot label is parsed as a zone id, so a non-numeric label throws
				// FormatException. The lookup result is ignored, so a missing room leaves the
				// fallback setpoint and an empty activity name.
				TryGetRoomSetpoint(int.Parse(timetable.GetSlotLabel()), out var roomName, out var roomSetpoint);
				SetSetpointTemperature(roomSetpoint);
				SetHoldActivity(roomName);
				break;
			case "away":
				SetSetpointTemperature(GetClock().GetActiveSchedule().GetAwayTemperature());
				SetHoldActivity(ThermostatModeLabels.Away());
				break;
			case "hg":
				SetSetpointTemperature(GetClock().GetActiveSchedule().GetFrostGuardTemperature());
				SetHoldActivity(ThermostatModeLabels.FrostGuard());
				break;
			case "manual":
				SetSetpointTemperature(GetFallbackTemperature());
				SetHoldActivity(ThermostatModeLabels.ManualBoost());
				break;
			default:
				// Unrecognised modes keep the fallback setpoint and show the raw mode string as
				// the activity.
				SetSetpointTemperature(GetFallbackTemperature());
				SetHoldActivity(GetSetpointMode());
				break;
		}
		PublishValues();
	}

	private void PublishValues()
	{
		if (!IsHoldActive())
		{
			return;
		}
		// Items are matched by name, and items with any other name are left untouched.
		foreach (var item in GetItems())
		{
			switch (item.GetName())
			{
				case "battery_percent":
					var battery = GetBatteryPercent();
					// An unknown battery level is published as null, whereas an unknown boiler
					// status below leaves that item's previous value in place.
					item.SetValue(battery.HasValue ? battery.Value.ToString() : null);
					break;
				case "setpoint_mode":
					item.SetValue(GetSetpointMode());
					break;
				case "boiler_status":
					if (!GetBoilerStatus().HasValue)
					{
						break;
					}
					item.SetValue(GetBoilerStatus().Value ? "true" : "false");
					break;
				case "hold_activity":
					item.SetValue(GetHoldActivity());
					break;
				case "hold_end_time":
					item.SetValue(GetHoldEndTime());
					break;
				case "hold_state":
					item.SetValue(GetHoldState());
					break;
				case "setpoint_temp":
					// Temperatures use the current culture's ToString, so the decimal separator
					// follows the locale.
					item.SetValueWithUnit(GetSetpointTemperature().ToString(), "C");
					break;
				case "supported_hold_activities":
					item.SetArray(GetActivities());
					break;
				case "temperature":
					item.SetValueWithUnit(GetTemperature().ToString(), "C");
					break;
			}
		}
	}
}
