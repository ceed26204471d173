/*
 * Holds a device record parsed from a pipe-delimited string: the original text, up to four fields,
 * a tag list, and mutable note, date, tri-state flag and done state. The fields are exposed
 * through getter and setter pairs, and OnChanged is an empty virtual hook for subclasses.
 */
using System;
using System.Collections.Generic;

internal class DeviceBase
{
	private readonly List<Variable> tags;
	private readonly string raw;
	private readonly string first;
	private readonly string second;
	private readonly string third;
	private readonly string fourth;
	private string note;
	private DateTime? lastDate;
	private bool? flag;
	private bool done;

	public DeviceBase(string raw)
	{
		this.tags = new List<Variable>();
		this.raw = raw;
		var parts = raw.Split('|');
		// Fewer than three segments leaves all four fields null. Five or more segments, as in
		// "a|b|c|d|e", keep the first three but leave fourth null, because fourth is set only for
		// exactly four.
		if (parts.Length >= 3)
		{
			this.first = parts[0];
			this.second = parts[1];
			this.third = parts[2];
			if (parts.Length == 4)
			{
				this.fourth = parts[3];
			}
		}
	}

	internal List<Variable> GetTags()
	{
		// The same list instance is returned each time, so callers add tags to it directly.
		return tags;
	}
	internal string GetRaw()
	{
		return raw;
	}
	internal string GetFirst()
	{
		return first;
	}
	internal string GetSecond()
	{
		return second;
	}
	internal string GetThird()
	{
		return third;
	}
	internal string GetFourth()
	{
		return fourth;
	}
	internal string GetNote()
	{
		return note;
	}
	internal void SetNote(string value)
	{
		note = value;
	}
	internal DateTime? GetLastDate()
	{
		return lastDate;
	}
	internal void SetLastDate(DateTime? value)
	{
		lastDate = value;
	}
	internal bool? GetFlag()
	{
		return flag;
	}
	internal void SetFlag(bool? value)
	{
		flag = value;
	}
	internal bool IsDone()
	{
		return done;
	}
	internal void SetDone(bool value)
	{
		done = value;
	}

	public virtual void OnChanged()
	{
	}
}
