/*
 * Drives visual states for a host element. Initialize sorts the registered state items into event
 * processors, context property trackers, view value bindings and target bindings, then evaluates
 * everything once. Each tracked context property, watched view value or watched host property
 * change reruns that evaluation. The evaluation collects the values of active items, where later
 * items override earlier ones for the same property, and writes every target binding, falling back
 * to the binding's default. Items must be added before Initialize, since only those present then
 * are converted and wired.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

internal sealed class StateController
{
	/// <summary>
	/// Kept in registration order, which decides which active item wins when several set the same
	/// property.
	/// </summary>
	private List<StateItem> items;
	private ElementHost host;
	/// <summary>
	/// Host source property names whose change re-evaluates states; filled only from PropertySetter
	/// bindings.
	/// </summary>
	private List<string> watchedProperties;
	/// <summary>
	/// View bindings created for ValueTriggers, kept so each distinct binding gets one change
	/// handler.
	/// </summary>
	private List<PropertyBinding2> valueBindings;
	/// <summary>
	/// One tracker per binding-context property name used by PropertyTriggers.
	/// </summary>
	private Dictionary<string, ItemTracker> trackers;
	/// <summary>
	/// Host bindings that state values write to; the first binding seen for a property name is
	/// kept.
	/// </summary>
	private Dictionary<string, PropertyBinding2> targetBindings;
	/// <summary>
	/// Keyed by event name and created in the constructor, so RaiseIdle and GoToStateAsync before
	/// Initialize find nothing and do nothing.
	/// </summary>
	private Dictionary<string, ItemProcessor> processors;
	/// <summary>
	/// Replaced on each update so that a re-entrant update stops the pass already running.
	/// </summary>
	private CancellationTokenSource updateCancellation;

	public StateController()
	{
		items = new List<StateItem>();
		this.processors = new Dictionary<string, ItemProcessor>();
	}

	public void AddStateItem(StateItem item)
	{
		items.Add(item);
	}

	public void RaiseIdle()
	{
		ItemProcessor handler;
		if (this.processors.TryGetValue("Idle", out handler))
		{
			// The handler runs on the main thread and its exceptions are discarded, since nothing
			// awaits this posted callback.
			Device.BeginInvokeOnMainThread(async () =>
			{
				try
				{
					await handler.ExecuteAsync();
				}
				catch
				{
				}
			});
		}
	}

	public async Task LoadedAsync()
	{
		await GoToStateAsync("Loaded");
	}

	public async Task UnloadedAsync()
	{
		await GoToStateAsync("Unloaded");
	}

	/// <summary>
	/// A key with no registered processor completes without doing anything.
	/// </summary>
	public async Task GoToStateAsync(string key)
	{
		ItemProcessor processor;
		if (this.processors.TryGetValue(key, out processor))
		{
			await processor.ExecuteAsync();
		}
	}

	/// <summary>
	/// Recreates the tracking collections but not processors, so event items accumulate in the
	/// processors across repeated calls.
	/// </summary>
	public void Initialize(ElementHost host, IBindingContext context)
	{
		this.host = host;
		watchedProperties = new List<string>();
		valueBindings = new List<PropertyBinding2>();
		this.trackers = new Dictionary<string, ItemTracker>();
		this.targetBindings = new Dictionary<string, PropertyBinding2>();
		Item eventItem;
		ItemProcessor processor;
		string eventName;
		TriggerEntry entry;
		PropertySetter setter;
		PropertyTrigger propertyTrigger;
		ValueTrigger valueTrigger;
		string propertyName;
		PropertyBinding2 valueBinding, setterBinding;
		foreach (StateItem item in items)
		{
			eventItem = item as Item;
			if (eventItem != null)
			{
				// An event item with an empty name is dropped entirely; its values are never
				// converted.
				if (!string.IsNullOrEmpty(eventItem.GetEventName()))
				{
					if (!this.processors.TryGetValue(eventItem.GetEventName(), out processor))
					{
						eventName = eventItem.GetEventName();
						// The three built-in names get a SimpleStateHandler, and any other name
						// gets a NamedStateHandler that is given the name.
						if (eventName == "Idle" || eventName == "Loaded" || eventName == "Unloaded")
						{
							processor = new SimpleStateHandler(this.host);
						}
						else
						{
							processor = new NamedStateHandler(this.host, eventItem.GetEventName());
						}
						this.processors.Add(eventItem.GetEventName(), processor);
					}
					// Items that share an event name share one processor.
					processor.AddItem(eventItem);
				}
			}
			else
			{
				entry = item as TriggerEntry;
				if (entry != null)
				{
					propertyTrigger = entry.GetTrigger() as PropertyTrigger;
					if (propertyTrigger != null)
					{
						this.TrackProperty(propertyTrigger.GetPropertyName(), context);
					}
					else
					{
						valueTrigger = entry.GetTrigger() as ValueTrigger;
						if (valueTrigger != null)
						{
							this.WatchValue(valueTrigger);
						}
					}
				}
				else if (item is StateGroup)
				{
					foreach (StateGroupItem groupItem in ((StateGroup)item).GetItems())
					{
						propertyTrigger = groupItem.GetTrigger() as PropertyTrigger;
						if (propertyTrigger != null)
						{
							this.TrackProperty(propertyTrigger.GetPropertyName(), context);
						}
						else
						{
							valueTrigger = groupItem.GetTrigger() as ValueTrigger;
							if (valueTrigger != null)
							{
								this.WatchValue(valueTrigger);
							}
						}
					}
				}
				else if (item is PropertySetter)
				{
					setter = (PropertySetter)item;
					// A setter with no matching host binding is never converted, so it is never
					// active.
					if (host.GetBindings().TryGetValue(setter.GetPropertyName(), out setterBinding))
					{
						setter.SetValue(setterBinding.Convert(setter.GetRawValue()));
						// Watching the bound property makes host changes to it re-evaluate whether
						// the setter matches.
						propertyName = setterBinding.GetProperty().PropertyName;
						if (!watchedProperties.Contains(propertyName))
						{
							watchedProperties.Add(propertyName);
						}
					}
				}
				foreach (StateValue value in item.GetValues())
				{
					// Every non-event item's values are converted once here; the indexer throws if
					// a value names a property without a host binding.
					valueBinding = host.GetBindings()[value.GetPropertyName()];
					value.SetValue(valueBinding.Convert(value.GetRawValue()));
					if (!this.targetBindings.ContainsKey(value.GetPropertyName()))
					{
						this.targetBindings.Add(value.GetPropertyName(), valueBinding);
					}
				}
			}
		}
		// Subscribes only after all items are wired, then applies the initial states.
		this.host.GetSource().PropertyChanged += new PropertyChangedEventHandler(this.OnHostPropertyChanged);
		UpdateStates();
	}

	private void OnHostPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (watchedProperties.Contains(e.PropertyName))
		{
			UpdateStates();
		}
	}

	private void TrackProperty(string propertyName, IBindingContext context)
	{
		// A property name is tracked only once, however many triggers use it.
		if (!this.trackers.ContainsKey(propertyName))
		{
			ItemTracker tracker = new ItemTracker(propertyName, true);
			tracker.Attach(context);
			tracker.AddChangedHandler(new EventHandler<string>(this.OnTrackerChanged));
			this.trackers.Add(propertyName, tracker);
		}
	}

	private void WatchValue(ValueTrigger trigger)
	{
		PropertyBinding2 binding = PropertyBinding2.Create(host.GetView(), trigger);
		// A null binding from Create is ignored, so that trigger is evaluated but never reruns
		// updates by itself.
		if (binding != null && !valueBindings.Contains(binding))
		{
			binding.AddChangedHandler(new EventHandler(this.OnValueChanged));
			valueBindings.Add(binding);
		}
	}

	private void UpdateStates()
	{
		// ApplyStates is synchronous, so cancellation matters when a SetValue inside it raises a
		// change that re-enters here and stops the outer pass.
		if (this.updateCancellation != null)
		{
			this.updateCancellation.Cancel();
			this.updateCancellation.Dispose();
			this.updateCancellation = null;
		}
		this.updateCancellation = new CancellationTokenSource();
		this.ApplyStates(this.updateCancellation.Token);
	}

	/// <summary>
	/// For example, if item A sets Opacity to 0.5 and later item B sets it to 1, and both are
	/// active, Opacity becomes 1. With neither active, Opacity gets its binding default.
	/// </summary>
	private void ApplyStates(CancellationToken token)
	{
		bool active;
		TriggerEntry entry;
		Dictionary<string, object> values = new Dictionary<string, object>();
		PropertyTrigger propertyTrigger;
		ValueTrigger valueTrigger;
		StateGroup group;
		PropertySetter setter;
		object newValue;
		foreach (StateItem item in items)
		{
			if (token.IsCancellationRequested)
			{
				return;
			}
			active = false;
			entry = item as TriggerEntry;
			if (entry != null)
			{
				propertyTrigger = entry.GetTrigger() as PropertyTrigger;
				if (propertyTrigger != null)
				{
					active = this.IsTriggerActive(propertyTrigger, entry.GetValue(), entry.GetIsInverted());
				}
				else
				{
					valueTrigger = entry.GetTrigger() as ValueTrigger;
					if (valueTrigger != null)
					{
						// An entry whose trigger is neither kind stays inactive.
						active = this.IsValueActive(valueTrigger, entry.GetValue(), entry.GetIsInverted());
					}
				}
			}
			else if (item is StateGroup)
			{
				group = (StateGroup)item;
				// An empty group is never active. Otherwise all triggers are ANDed, and the
				// remaining ones are skipped after the first false; a trigger of neither kind
				// leaves the result unchanged.
				if (group.GetItems().Count > 0)
				{
					active = true;
					foreach (StateGroupItem groupItem in group.GetItems())
					{
						if (active)
						{
							propertyTrigger = groupItem.GetTrigger() as PropertyTrigger;
							if (propertyTrigger != null)
							{
								active = this.IsTriggerActive(propertyTrigger, groupItem.GetValue(), groupItem.GetIsInverted());
							}
							else
							{
								valueTrigger = groupItem.GetTrigger() as ValueTrigger;
								if (valueTrigger != null)
								{
									active = this.IsValueActive(valueTrigger, groupItem.GetValue(), groupItem.GetIsInverted());
								}
							}
						}
					}
				}
			}
			else if (item is PropertySetter)
			{
				setter = (PropertySetter)item;
				PropertyBinding2 binding;
				if (host.GetBindings().TryGetValue(setter.GetPropertyName(), out binding))
				{
					// Active when the binding's current value matches the setter's converted
					// value.
					active = AccessChecker.Matches(binding.GetCurrentValue(), setter.GetValue());
				}
			}
			if (active)
			{
				foreach (StateValue value in item.GetValues())
				{
					values[value.GetPropertyName()] = value.GetValue();
				}
			}
		}
		// Every target is written on each pass, so properties that were set only by items which
		// are now inactive revert to their defaults.
		foreach (KeyValuePair<string, PropertyBinding2> pair in this.targetBindings)
		{
			if (token.IsCancellationRequested)
			{
				return;
			}
			if (!values.TryGetValue(pair.Key, out newValue))
			{
				newValue = pair.Value.GetDefaultValue();
			}
			pair.Value.SetValue(newValue);
		}
	}

	public bool IsTriggerActive(PropertyTrigger trigger, string value, bool inverted)
	{
		ItemTracker tracker;
		// False when no tracker exists for the property, for example before Initialize has tracked
		// it.
		return this.trackers.TryGetValue(trigger.GetPropertyName(), out tracker) && AccessChecker.Matches(tracker.GetValue(), value, inverted);
	}

	public bool IsValueActive(ValueTrigger trigger, string value, bool inverted)
	{
		// Matches the trigger against the host view directly rather than through the stored value
		// bindings.
		return AccessChecker.Matches(host.GetView(), trigger, value, inverted);
	}

	private void OnTrackerChanged(object sender, string e)
	{
		UpdateStates();
	}

	private void OnValueChanged(object sender, EventArgs e)
	{
		UpdateStates();
	}
}
