/*
 * Finds which weekly slot covers a date and caches that slot's label, tag and the start and end of
 * its period. Slots are sorted once by minute of week, and weeks begin on the configured day,
 * Sunday by default. UpdateForDate must run before the getters, which otherwise return default
 * values. Periods wrap across week boundaries in both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class Schedule
{
    private readonly SchedulePeriod[] slots;
    private string slotLabel;
    private DateTime periodStart;
    private DateTime periodEnd;
    private object slotTag;
    private readonly DayOfWeek weekStart;

    public Schedule(IEnumerable<SchedulePeriod> periods, DayOfWeek weekStart = DayOfWeek.Sunday)
    {
        slots = periods.OrderBy(p => p.GetMinuteOfWeek()).ToArray();
        this.weekStart = weekStart;
    }

    internal string GetSlotLabel()
    {
        return slotLabel;
    }

    internal DateTime GetPeriodStart()
    {
        return periodStart;
    }

    internal DateTime GetPeriodEnd()
    {
        return periodEnd;
    }

    internal object GetSlotTag()
    {
        return slotTag;
    }

    internal DayOfWeek GetWeekStart()
    {
        return weekStart;
    }

    public void UpdateForDate(DateTime date)
    {
        // With no slots there is no label or tag, and the period spans MinValue to MaxValue.
        if (slots.Length == 0)
        {
            slotLabel = "";
            periodStart = DateTime.MinValue;
            periodEnd = DateTime.MaxValue;
            slotTag = null;
            return;
        }

        DateTime startOfWeek = GetStartOfWeek(date, GetWeekStart());
        double minutes = date.Subtract(startOfWeek).TotalMinutes;

        // current starts at the last slot so a date before every slot picks it, and next stays 0
        // when no slot lies later. With slots 0 and 3000 and a date at minute 5000, the loop ends
        // with current 1 and next 0.
        int currentIndex = slots.Length - 1;
        int nextIndex = 0;
        for (int i = 0; i < slots.Length; i++)
        {
            // The test is strictly greater, so a date exactly on a slot's minute belongs to that
            // slot, not the previous one.
            if (slots[i].GetMinuteOfWeek() > minutes)
            {
                nextIndex = i;
                break;
            }
            currentIndex = i;
        }

        SchedulePeriod current = slots[currentIndex];
        SchedulePeriod next = slots[nextIndex];
        DateTime start = startOfWeek.AddMinutes(current.GetMinuteOfWeek());
        DateTime end = startOfWeek.AddMinutes(next.GetMinuteOfWeek());
        // When the date is before the first slot, the last slot of the previous week applies.
        // Otherwise, when nextIndex is 0, the period runs into the next week. Example: slots at minutes 0 and
        // 3000 and a date at minute 5000 give start at 3000 and end at minute 0 plus 7 days.
        if (slots[0].GetMinuteOfWeek() > minutes)
        {
            start = start.AddDays(-7);
        }
        else if (nextIndex == 0)
        {
            end = end.AddDays(7);
        }

        slotLabel = current.GetLabel();
        periodStart = start;
        periodEnd = end;
        slotTag = current.GetTag();
    }

    private DateTime GetStartOfWeek(DateTime date, DayOfWeek firstDay)
    {
        // The offset counts days back to the week start: Wednesday (3) with Monday (1) gives 2,
        // and Sunday (0) with Monday gives (7 - 1) % 7 = 6; Date then drops the time.
        int offset = (7 + ((int)date.DayOfWeek - (int)firstDay)) % 7;
        return date.AddDays(-1 * offset).Date;
    }
}
