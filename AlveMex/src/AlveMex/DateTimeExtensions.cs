using System;
using AlveMex;

namespace AlveMex
{
	static class DateTimeExtensions
	{
		/// <summary>
		/// Rounds to the nearest multiple of roundBy, and ties round up. For example, 12:07:30
		/// rounded by 5 minutes gives 12:10.
		/// </summary>
		public static DateTime Round(this DateTime dateTime, TimeSpan roundBy)
		{
			var mod = dateTime.Ticks % roundBy.Ticks;
			return mod < roundBy.Ticks / 2 ? dateTime.AddTicks(-mod) : dateTime.AddTicks(roundBy.Ticks - mod);
		}
	}
}
