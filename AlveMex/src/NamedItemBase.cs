/*
 * Mutable record for a named item with a fixed id, text attributes, active and locked flags, an
 * update time and a list of zone rules. ApplyRules copies the current attribute values into those
 * rules. It must be called after the setters for the rules to reflect the latest data.
 */
using System;
using System.Collections.Generic;

internal class NamedItemBase
{
	private string name;
	private readonly string id;
	private string description;
	private string location;
	private string kind;
	private string group;
	private string status;
	private string owner;
	private string category;
	private bool isActive;
	private bool isLocked;
	private readonly List<ZoneItem> rules;
	/// <summary>
	/// Stays DateTime.MinValue until SetUpdated is called.
	/// </summary>
	private DateTime updated;

	public NamedItemBase(string id)
	{
		this.id = id;
		// The rules list is created once and returned by reference from GetRules, so callers add
		// and remove rules on this same instance.
		this.rules = new List<ZoneItem>();
	}

	internal string GetName()
	{
		return name;
	}
	internal void SetName(string value)
	{
		name = value;
	}
	internal string GetId()
	{
		return id;
	}
	internal string GetDescription()
	{
		return description;
	}
	internal void SetDescription(string value)
	{
		description = value;
	}
	internal string GetLocation()
	{
		return location;
	}
	internal void SetLocation(string value)
	{
		location = value;
	}
	internal string GetKind()
	{
		return kind;
	}
	internal void SetKind(string value)
	{
		kind = value;
	}
	internal string GetGroup()
	{
		return group;
	}
	internal void SetGroup(string value)
	{
		group = value;
	}
	internal string GetStatus()
	{
		return status;
	}
	internal void SetStatus(string value)
	{
		status = value;
	}
	internal string GetOwner()
	{
		return owner;
	}
	internal void SetOwner(string value)
	{
		owner = value;
	}
	internal string GetCategory()
	{
		return category;
	}
	internal void SetCategory(string value)
	{
		category = value;
	}
	internal bool GetIsActive()
	{
		return isActive;
	}
	internal void SetIsActive(bool value)
	{
		isActive = value;
	}
	internal bool GetIsLocked()
	{
		return isLocked;
	}
	internal void SetIsLocked(bool value)
	{
		isLocked = value;
	}
	public List<ZoneItem> GetRules()
	{
		return rules;
	}
	internal DateTime GetUpdated()
	{
		return updated;
	}
	internal void SetUpdated(DateTime value)
	{
		updated = value;
	}

	public void ApplyRules()
	{
		// Each rule receives the attribute matching its kind: description, location, kind, status
		// or group. Rules whose kind has no case here are left unchanged, and null attribute
		// values are copied as they are.
		foreach (var rule in GetRules())
		{
			switch (rule.GetKind())
			{
				case ZoneItemKind.Description:
					rule.SetValue(GetDescription());
					break;
				case ZoneItemKind.Location:
					rule.SetValue(GetLocation());
					break;
				case ZoneItemKind.Kind:
					rule.SetValue(GetKind());
					break;
				case ZoneItemKind.Status:
					rule.SetValue(GetStatus());
					break;
				case ZoneItemKind.Group:
					rule.SetValue(GetGroup());
					break;
			}
		}
	}
}
