/*
 * Drives a virtual variable from one of three sources, chosen once in Initialize: the variable
 * picked by a selector through value-to-name mappings, a separate status variable, or a fixed
 * default. Initialize subscribes to the Service change events for that source, so it must be
 * called after construction. The handlers then copy the source's value in through SetVariable.
 * SetVirtualValue routes a write to the current source and then runs every action whose regex
 * matches the written value, in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

using System.Threading.Tasks;
using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// One rule run after a virtual value is set: Value is a regex tested against the new value,
    /// and ActionValue may carry AlveMex flags.
    /// </summary>
    internal class VariableAction
    {
        public String Value { get; set; }
        public String ActionVariable { get; set; }
        public String ActionValue { get; set; }
        public VariableActionType ActionType { get; set; }
    }
    
    /// <summary>
    /// Pairs one selector value with the name of the variable that the virtual variable mirrors
    /// while the selector holds that value.
    /// </summary>
    internal class VariableMapping
    {
        public String Value { get; set; }
        public String VariableName { get; set; }
    }
    
    internal class VirtualDeviceVariable : BaseDeviceVariable
    {
        #region Public properties

        public new AlveMex.Data.VirtualDeviceVariable Data => base.Data as AlveMex.Data.VirtualDeviceVariable;
        
        public String DefaultValue => Data.DefaultValue;
        public String MappingVariable => Data.MappingVariable;
        public String StatusVariable => Data.StatusVariable;
        
        /// <summary>
        /// Both lists are built once in the constructor and are empty, not null, when the data
        /// supplies none.
        /// </summary>
        public List<VariableMapping> VariableMappings { get; }
        public List<VariableAction> Actions { get; }
        
        /// <summary>
        /// Name of the mapped variable now mirrored; it stays null when the selector's value
        /// matches no mapping.
        /// </summary>
        public String CurrentVariableMapping { get; set; }

        #endregion
        
        #region Construction

        public VirtualDeviceVariable(AlveMex.Data.VirtualDeviceVariable variableData) 
            : base(variableData)
        {
            VariableMappings = new List<VariableMapping>();
            if(variableData.VariableMappings != null)
                foreach (var mapping in variableData.VariableMappings)
                {
                    var mappingInfo = new VariableMapping();

                    mappingInfo.Value = mapping.Value;
                    mappingInfo.VariableName = mapping.VariableName;
                    
                    VariableMappings.Add(mappingInfo);
                }
            
            Actions = new List<VariableAction>();
            if(variableData.Actions != null)
                foreach (var action in variableData.Actions)
                {
                    var actionInfo = new VariableAction();

                    actionInfo.Value = action.Value;
                    // The raw number is cast as is; a value with no matching case reaches the
                    // default branch in ExecuteActions and throws there.
                    actionInfo.ActionType = (VariableActionType)action.ActionType;
                    actionInfo.ActionVariable = action.ActionVariable;
                    actionInfo.ActionValue = action.ActionValue;
                            
                    Actions.Add(actionInfo);
                }
        }
        
        #endregion
        
        #region Private Methods
        
        /// <summary>
        /// Lazily yields the mapped variables that Service can resolve, skipping mappings with a
        /// null name and names Service does not know.
        /// </summary>
        public override IEnumerable<BaseDeviceVariable> GetChildVariables()
        {
            foreach (var mapping in VariableMappings)
            {
                if(mapping.VariableName != null)
                {
                    var variable = Service.GetVariable( mapping.VariableName );
                    if( variable != null )
                        yield return variable;
                }
            }
        }

        /// <summary>
        /// The first mapping whose Value equals the selector value exactly wins, so later
        /// duplicates are ignored. For example, with mappings ("1","A") and ("2","B"), "2" gives
        /// "B" and "3" gives null.
        /// </summary>
        private String GetVariableNameFromSelector(String value)
        {
            var variableName = VariableMappings
                .Where( itm => itm.Value == value)
                .Select(itm => itm.VariableName)
                .FirstOrDefault();

            return variableName;
        }

        /// <summary>
        /// Mapping mode needs both a MappingVariable and at least one mapping; otherwise a
        /// non-empty StatusVariable is used, and failing both, DefaultValue.
        /// </summary>
        public void Initialize()
        {
            if (MappingVariable != null && VariableMappings.Count > 0)
            {
                String selectorVariableName = MappingVariable;
                String currentSelectedValue = Service.GetVariableValue(selectorVariableName);

                // The current mapping is set before any handler is attached, so the first events
                // already compare against it.
                CurrentVariableMapping = GetVariableNameFromSelector(currentSelectedValue);
                
                Service.AddVariableChanged(selectorVariableName, OnSelectorVariableChanged);
                
                // Every mapped variable is subscribed, but OnVariableChanged acts only on the one
                // currently selected.
                foreach (VariableMapping mapping in VariableMappings)
                    Service.AddVariableChanged(mapping.VariableName, OnVariableChanged);
                  
                SetVariableForCurrentMapping();
            }
            else if (!string.IsNullOrEmpty(StatusVariable))
            {
                // The status value is read once before subscribing, so the variable is never left
                // unset while waiting for the first change.
                SetVariable(Service.GetVariableValue(StatusVariable));
                
                Service.AddVariableChanged(StatusVariable, OnStatusVariableChanged);
            }
            else
                SetVariable(DefaultValue);
        }

        private void OnStatusVariableChanged(object sender, VariableChangedArgs e)
        {
            SetVariable( e.Value );
        }

        /// <summary>
        /// A missing value becomes String.Empty, so this path never stores null. The stored value
        /// is returned so the caller can compare it with the previous one.
        /// </summary>
        private String SetVariableForCurrentMapping()
        {
            String value = Service.GetVariableValue(CurrentVariableMapping);

            if (value == null)
                value = String.Empty;
            
            SetVariable(value);

            return value;
        }

        /// <summary>
        /// Nothing happens unless the selector now points to a different variable. For example, if
        /// A and B both hold "on" and the selector switches from A to B, then oldValue equals
        /// newValue, and a change event is raised explicitly so listeners still learn of the
        /// switch.
        /// </summary>
        private void OnSelectorVariableChanged(object sender, VariableChangedArgs e)
        {
            String newVariableName = GetVariableNameFromSelector(e.Value);

            if (newVariableName != CurrentVariableMapping)
            {
                CurrentVariableMapping = newVariableName;

                String oldValue = VariableValue;
                String newValue = SetVariableForCurrentMapping();
                if (oldValue == newValue )
                {
                    RaiseVariableChanged();
                }
            }
        }

        private void OnVariableChanged(object sender, VariableChangedArgs e)
        {
            if( e.Name == CurrentVariableMapping)
                SetVariableForCurrentMapping();
        }
        
        #endregion

        /// <summary>
        /// The value is accepted only when neither a mapping nor a status variable drives this
        /// variable; otherwise it is ignored.
        /// </summary>
        public void SetQueryParameterVariableIfPossible(string value)
        {
            if (string.IsNullOrEmpty(CurrentVariableMapping) && string.IsNullOrEmpty(StatusVariable))
            {
                SetVariable(value);
            }
        }
        
        /// <summary>
        /// With a mapping, the write goes to the mapped variable. Without a mapping or a status
        /// variable, it is stored here. In status mode nothing is stored locally. The actions run
        /// in all three cases, after the write.
        /// </summary>
        public async Task SetVirtualValue(String value, CancellationToken cancellationToken)
        {
            if (!String.IsNullOrEmpty(CurrentVariableMapping))
            {
                await Service.SetVariableValueAsync( CurrentVariableMapping, value);
            }
            else if( String.IsNullOrEmpty(StatusVariable))
            {
                SetVariable( value );
            }
            
            await ExecuteActions(value, cancellationToken);
        }

        /// <summary>
        /// Actions run one after another and each is awaited, so a Delay holds back the actions
        /// after it. Every matching action runs, not only the first one.
        /// </summary>
        private async Task ExecuteActions(String value, CancellationToken cancellationToken)
        {
            foreach (VariableAction action in Actions)
            {
                // make sure values are not null as Regex.IsMatch() will throw exception if one of the params is null
                string val = action.Value.ReplaceAlveMexFlags( Name, value ) ?? string.Empty;
                // The pattern is not anchored, so Regex.IsMatch finds it anywhere in the value.
                // For example, the pattern "1" matches "10", and an empty pattern matches every
                // value.
                string comp = value ?? string.Empty;

                if (Regex.IsMatch(comp, val))
                {
                    // Flags in ActionValue are replaced using the same variable name and new value
                    // as the pattern.
                    var actionValue = action.ActionValue.ReplaceAlveMexFlags(Name, value);
                    
                    switch (action.ActionType)
                    {
                        case VariableActionType.SetVariable:
                            await Service.SetVariableValueAsync(action.ActionVariable, actionValue);
                            break;
                        case VariableActionType.RefreshDevice:
                            // RefreshDevice runs through Task.Run and is awaited before the next
                            // action starts.
                            await Task.Run(() => RefreshDevice(actionValue));
                            break;
                        case VariableActionType.Delay:
                            Int32 delay;
                            // actionValue is taken as milliseconds. An empty or non-numeric value
                            // skips the wait, and cancelling the token ends the loop with an
                            // exception.
                            if (!String.IsNullOrEmpty(actionValue) && Int32.TryParse(actionValue, out delay))
                            {
                                await Task.Delay(delay, cancellationToken);
                            }
                            break;
                        case VariableActionType.OpenAlexaVoiceService:
                            Service.AppWrapper.OpenAlexa();
                            break;
                        case VariableActionType.OpenUri:
                            Service.AppManager.OpenUriOnMainThread(actionValue);
                            break;
                        case VariableActionType.PushPage:
                            Service.AppWrapper.PushPage(actionValue);
                            break;
                        case VariableActionType.PopPage:
                            Service.AppWrapper.PopPage();
                            break;
                        case VariableActionType.PopToRoot:
                            Service.AppWrapper.PopToRoot();
                            break;
                        default:
                            // An unhandled action type throws and stops any remaining actions.
                            throw new NotImplementedException();
                    }
                }
            }
        }

        private async Task RefreshDevice(String deviceName)
        {
            await Service.AppWrapper.RefreshDeviceAsync( deviceName );
        }
    }
}
