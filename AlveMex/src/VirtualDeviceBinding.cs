/*
 * Presents a virtual device whose value comes from one of three sources, chosen in SyncWithDevice.
 * The first is a mapping variable whose text selects which other hub variable supplies the value,
 * the second is a single status variable, and the third is a fixed default. The constructor copies
 * mappings and actions from the device definition. Hub subscriptions keep the value current as the
 * mapping variable or the selected variable changes. SetValueAsync forwards a written value to the
 * selected variable or stores it locally, then runs each action whose pattern matches that value.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Linq;
using AlveMex.Data;

internal sealed class VirtualDeviceBinding : VariableBase
{
    private readonly List<MappingEntry> _variableMappings;
    private readonly List<ActionEntry> _variableActions;
    /// <summary>
    /// Name of the hub variable currently selected by the mapping variable; it is null when that
    /// variable's text matches no mapping.
    /// </summary>
    private String _lastMappingVariableValue;

    public VirtualDeviceBinding(VirtualDeviceVariable variable) : base(variable)
    {
        _variableMappings = new List<MappingEntry>();

        if (variable.VariableMappings != null)
        {
            foreach (var mapping in variable.VariableMappings)
            {
                var providerMapping = new MappingEntry();

                providerMapping.SetValue(mapping.Value);
                providerMapping.SetVariableName(mapping.VariableName);

                this.GetMappings().Add(providerMapping);
            }
        }
        
        _variableActions = new List<ActionEntry>();

        if (variable.Actions != null)
        {
            foreach (var action in variable.Actions)
            {
                var deviceAction = new ActionEntry();

                deviceAction.SetValue(action.Value);
                deviceAction.SetActionType(action.ActionType);
                deviceAction.SetActionVariable(action.ActionVariable);
                deviceAction.SetActionValue(action.ActionValue);
                
                this.GetActions().Add(deviceAction);
            }
        }
    }

    public String GetDefaultValue() => this.GetDevice().DefaultValue;

    public String GetMappingVariableName() => this.GetDevice().MappingVariable;

    public String GetStatusVariableName() => this.GetDevice().StatusVariable;

    public List<MappingEntry> GetMappings()
    {
        return _variableMappings;
    }

    public List<ActionEntry> GetActions()
    {
        return _variableActions;
    }

    public String GetSelectedValue()
    {
        return _lastMappingVariableValue;
    }

    public void SetSelectedValue(String lastMappingVariableValue)
    {
        _lastMappingVariableValue = lastMappingVariableValue;
    }

    public VirtualDeviceVariable GetDevice()
    {
        return this.Variable as VirtualDeviceVariable;
    }

    public override IEnumerable<VariableBase> EnumerateAncestors()
    {
        return new VariableBase[] { };
    }

    /// <summary>
    /// Returns the variable name of the first mapping whose value equals the text exactly, or null
    /// when none matches. With duplicate values, the earlier mapping wins.
    /// </summary>
    string MappingValue(String value)
    {
        return this.GetMappings()
            .Where(m => m.Value() == value)
            .Select(m => m.VariableName())
            .FirstOrDefault();
    }

    public void SyncWithDevice()
    {
        // Mapping mode needs both a mapping variable name and at least one mapping. Otherwise a
        // non-empty status variable is used, and failing that, the default value.
        if (this.GetMappingVariableName() != null && this.GetMappings().Count > 0)
        {
            var name = this.GetMappingVariableName();
            var value = this.GetHub().GetVariableText(name);
            
            this.SetSelectedValue(this.MappingValue(value));
            
            // Subscribes to every mapped variable, not just the selected one, because the
            // selection can change later; OnVariableValueChanged filters by name.
            this.GetHub().Subscribe(name, this.OnMappingVariableChanged);
            
            foreach (var mapping in this.GetMappings())
            {
                this.GetHub().Subscribe(mapping.VariableName(), this.OnVariableValueChanged);
            }
            
            this.UpdateStatusVariable();
        }
        else if (!String.IsNullOrEmpty(this.GetStatusVariableName()))
        {
            this.SetValue(this.GetHub().GetVariableText(this.GetStatusVariableName()));
            
            this.GetHub().Subscribe(this.GetStatusVariableName(), this.OnStatusVariableChanged);
        }
        else
        {
            this.SetValue(this.GetDefaultValue());
        }
    }
    
    String UpdateStatusVariable()
    {
        // A missing value for the selected variable is stored as an empty string, so the value set
        // here is never null.
        var value = this.GetHub().GetVariableText(this.GetSelectedValue());
        
        if (value == null)
        {
            value = String.Empty;
        }
        
        this.SetValue(value);
        
        return value;
    }

    void OnStatusVariableChanged(object sender, ChangeEventArgs2 args)
    {
        this.SetValue(args.Value);
    }

    void OnMappingVariableChanged(object sender, ChangeEventArgs2 args)
    {
        var mappedValue = MappingValue(args.Value);

        if (mappedValue != this.GetSelectedValue())
        {
            this.SetSelectedValue(mappedValue);

            var lastValue = this.Value;
            var currentValue = this.UpdateStatusVariable();

            // When the newly selected variable holds the same text as the old one, a notification
            // is raised explicitly so listeners still learn the selection moved.
            if (lastValue == currentValue)
            {
                this.NotifyVariableChanged();
            }
        }
    }

    void OnVariableValueChanged(object sender, ChangeEventArgs2 args)
    {
        // Ignores changes from mapped variables that are not the current selection.
        if (args.Name == this.GetSelectedValue())
        {
            this.UpdateStatusVariable();
        }
    }

    public void TrySetInitialValue(String name)
    {
        // Applies only when the value is owned locally, meaning there is no selection and no
        // status variable.
        if (String.IsNullOrEmpty(this.GetSelectedValue()) && String.IsNullOrEmpty(this.GetStatusVariableName()))
        {
            this.SetValue(name);
        }
    }

    public async Task SetValueAsync(String name, CancellationToken cancellationToken)
    {
        // With a selection, the write goes to that hub variable. In status mode nothing is stored
        // here, and the local value only follows the status variable's change events.
        if (!String.IsNullOrEmpty(this.GetSelectedValue()))
        {
            await this.GetHub().SetVariableAsync(this.GetSelectedValue(), name);
        }
        else if (String.IsNullOrEmpty(this.GetStatusVariableName()))
        {
            this.SetValue(name);
        }

        // Actions run after the write in every mode, including when neither branch above applied.
        await this.HandleActionsAsync(name, cancellationToken);
    }

    async Task HandleActionsAsync(String name, CancellationToken cancellationToken)
    {
        // Actions run one at a time in definition order, and each awaited action finishes before
        // the next one is tested.
        foreach (var action in this.GetActions())
        {
            // After variable substitution, an action's Value is a regular expression tested
            // against the written value. The match is unanchored, so the pattern on matches
            // button, and a null or empty pattern matches everything.
            var actionVal = StringExtensions2.ReplaceAlveMexVariables(action.Value(), this.Name, name);
            
            if (Regex.IsMatch(
                name ?? String.Empty,
                actionVal ?? String.Empty
                ))
            {
                var actionValue = StringExtensions2.ReplaceAlveMexVariables(action.ActionValue(), this.Name, name);
                
                switch (action.ActionType())
                {
                    case ActionKind2.SetVariable:

                        await this.GetHub().SetVariableAsync(action.ActionVariable(), actionValue);

                        break;
                    case ActionKind2.RefreshDevice:

                        // The refresh runs on the thread pool and is awaited, so the next action
                        // waits for it.
                        await Task.Run(new Func<Task>(async () => { 
                            await this.GetHub().GetAppScriptWrapper().RefreshDeviceAsync(actionValue);
                        }));

                        break;
                    case ActionKind2.Delay:

                        int delayDuration;
                        
                        // Empty or non-numeric delay text skips the delay. A cancelled token ends
                        // the wait with an exception that also stops the remaining actions.
                        if (!String.IsNullOrEmpty(actionValue) && Int32.TryParse(actionValue, out delayDuration))
                        {
                            await Task.Delay(delayDuration, cancellationToken);
                        }

                        break;
                    case ActionKind2.OpenAlexa:

                        this.GetHub().GetAppScriptWrapper().OpenAlexa();

                        break;
                    case ActionKind2.OpenUrl:

                        this.GetHub().GetAppManager().OpenUriOnMainThread(actionValue);

                        break;
                    case ActionKind2.OpenPage:

                        this.GetHub().GetAppScriptWrapper().PushPage(actionValue);

                        break;
                    case ActionKind2.CloseActivePage:

                        this.GetHub().GetAppScriptWrapper().PopPage();

                        break;
                    case ActionKind2.CloseToRootPage:

                        this.GetHub().GetAppScriptWrapper().PopToRoot();

                        break;
                    default:
                        // An unhandled action kind throws, which ends the loop so later actions do
                        // not run.
                        throw new NotImplementedException();
                }
            }

        }
    }
}
