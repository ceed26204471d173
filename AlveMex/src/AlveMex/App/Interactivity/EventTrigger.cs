/*
 * Immutable description of an event trigger: the event name, the actions to run and the conditions
 * that gate them. The class only stores them.
 */
namespace AlveMex.App.Interactivity
{
    using System.Collections.Generic;

    internal class EventTrigger : TriggerBase
    {
        internal IReadOnlyList<ActionBase> Actions { get; }
        internal IReadOnlyList<Condition> Conditions { get; }
        internal string Event { get; }

        public EventTrigger(string eventName, IReadOnlyList<ActionBase> actions, IReadOnlyList<Condition> conditions)
        {
            this.Event = eventName;
            this.Actions = actions;
            this.Conditions = conditions;
        }
    }
}
