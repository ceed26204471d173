/*
 * Keeps one summary string up to date for an ItemGroup by watching an ItemTracker for each of its
 * conditions. BindSource unhooks the existing trackers, reuses or creates a tracker for each
 * condition index, gives it that condition's UniqueId and subscribes to its changes. After
 * binding, and after any tracker change, the group's Evaluate runs over all trackers' variables,
 * and listeners are told only when the resulting text differs. New trackers receive whatever
 * binder SetItemBinder stored at the moment they are created.
 */
using System;
using System.Collections.Generic;

internal sealed class ItemSummaryTracker
{
	IBindingContext _itemBinder;
	EventHandler _changed;
	string _summary;
	ItemGroup _source;
	Dictionary<int, ItemTracker> _itemTrackers;

	public void AddStateChanged(EventHandler onChanged) { _changed += onChanged; }
	public void RemoveStateChanged(EventHandler onChanged) { _changed -= onChanged; }

	public string GetSummary() { return _summary; }
	private void SetSummary(string value) { _summary = value; }

	public ItemGroup GetSource() { return _source; }
	private void SetSource(ItemGroup value) { _source = value; }

	/// <summary>
	/// Created lazily; keys are condition indexes, and entries are never removed, so after
	/// rebinding to a smaller group the extra trackers stay unsubscribed with a null Id.
	/// </summary>
	public Dictionary<int, ItemTracker> GetItemTrackers() { return _itemTrackers ?? (_itemTrackers = new Dictionary<int, ItemTracker>()); }

	public void SetItemBinder(IBindingContext itemBinder) { _itemBinder = itemBinder; }

	public void BindSource(ItemGroup source)
	{
		SetSource(source);
		foreach (ItemTracker tracker in GetItemTrackers().Values)
		{
			// Unsubscribing every tracker first stops old indexes from triggering updates and
			// keeps the later += from subscribing the same tracker twice.
			tracker.PropertyChanged -= OnConditionChanged;
			if (tracker.Id != null)
				tracker.Id = null;
		}

		if (GetSource() != null)
		{
			for (int index = 0; index < GetSource().Conditions.Count; index++)
			{
				string uniqueId = GetSource().Conditions[index].UniqueId;
				ItemTracker tracker;
				if (!GetItemTrackers().TryGetValue(index, out tracker))
				{
					tracker = new ItemTracker(null, false);
					tracker.SetItemBinder(_itemBinder);

					GetItemTrackers().Add(index, tracker);
				}
				tracker.Id = uniqueId;
				tracker.PropertyChanged += OnConditionChanged;
			}
		}
		UpdateValue();
	}

	private void UpdateValue()
	{
		// A null source or null Conditions gives an empty array; with a null source Evaluate is
		// skipped and the summary becomes null.
		int count = GetSource()?.Conditions?.Count ?? 0;
		VariableBase[] statuses = new VariableBase[count];
		for (int index = 0; index < count; index++)
		{
			ItemTracker tracker;
			if (GetItemTrackers().TryGetValue(index, out tracker))
			{
				statuses[index] = tracker.GetVariable();
			}
			else
			{
				statuses[index] = null;
			}
		}
		string value = GetSource()?.Evaluate(statuses);

		// The event fires only when the text really changes, e.g. rebinding to a group that
		// evaluates to the same string raises nothing.
		if (GetSummary() != value)
		{
			SetSummary(value);
			_changed?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Any tracker change re-evaluates the whole group, not just the changed index.
	/// </summary>
	private void OnConditionChanged(object sender, string obj)
	{
		UpdateValue();
	}
}
