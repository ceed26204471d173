using System;
using System.Collections.Generic;
using System.Linq;

namespace AlveMex.Objects
{
	/// <summary>
	/// A weekly repeating schedule. Each period begins MOffset minutes after midnight on
	/// FirstDayOfWeek and lasts until the next period begins.
	/// </summary>
	class Schedule
	{
		private SchedulePeriod[] Periods { get; set; } 
        internal string CurrentPeriodName { get; private set; } 
        internal DateTime CurrentPeriodStart { get; private set; } 
        internal DateTime CurrentPeriodEnd { get; private set; } 
        internal object CurrentPeriodTag { get; private set; } 

		internal DayOfWeek FirstDayOfWeek {get;}

		public Schedule(IEnumerable<SchedulePeriod> periods, DayOfWeek firstDayOfWeek = DayOfWeek.Monday) 
		{
			// Sorting by offset lets the loop stop at the first period that starts later than now.
			Periods = periods.OrderBy(x => x.MOffset).ToArray();
			FirstDayOfWeek = firstDayOfWeek;
		}

		public void RefreshCurrent(DateTime currentTime)
		{
			// With no periods, the result is one unnamed period covering all time.
			if (Periods.Length == 0)
            {
				CurrentPeriodName = "";
				CurrentPeriodStart = DateTime.MinValue;
				CurrentPeriodEnd = DateTime.MaxValue;
				CurrentPeriodTag = null;
				return;
			}

			var startOfWeek = StartOfWeek(currentTime, FirstDayOfWeek);
			var minutesIntoWeek = currentTime.Subtract(startOfWeek).TotalMinutes;

			var currentIndex = Periods.Length - 1;
			var nextIndex = 0;

			for (var i = 0; i < Periods.Length; i++)
			{
				if (Periods[i].MOffset > minutesIntoWeek)
				{
					nextIndex = i;
					break;
				}

				currentIndex = i;
			}

			var currentAlarm = Periods[currentIndex];
			var nextAlarm = Periods[nextIndex];

			var currentDateTime = startOfWeek.AddMinutes(currentAlarm.MOffset);
			var nextDateTime = startOfWeek.AddMinutes(nextAlarm.MOffset);

			// Wraps to next week. For example, with periods at 0 and 1440 and Tuesday 10:00 under
			// a Monday start, minutesIntoWeek is 2040, so the period ends at the following Monday
			// 00:00.
			// Before the first period of the week, the last period began in the previous week.
			if (Periods[0].MOffset > minutesIntoWeek)
				currentDateTime = currentDateTime.AddDays(-7);
			else if (nextIndex == 0)
				nextDateTime = nextDateTime.AddDays(7);

			CurrentPeriodName = currentAlarm.Name;
			CurrentPeriodStart = currentDateTime;
			CurrentPeriodEnd = nextDateTime;
			CurrentPeriodTag = currentAlarm.Tag;
		}

		private DateTime StartOfWeek(DateTime dt, DayOfWeek startOfWeek)
		{
			// Adding 7 keeps the result non-negative. A Wednesday with a Monday start gives
			// (7+2)%7 = 2. A Sunday gives (7-1)%7 = 6.
			int diff = (7 + (dt.DayOfWeek - startOfWeek)) % 7;
			return dt.AddDays(-1 * diff).Date;
		}
	}
}
