/*
 * A trigger whose setters are paired with a fixed list of conditions, supplied once at
 * construction.
 */
using System.Collections.Generic;

namespace AlveMex.App.Interactivity
{
    internal class MultiDataTrigger : TriggerBase
    {
        internal IReadOnlyList<Condition> Conditions { get; }

        public MultiDataTrigger(IReadOnlyList<Condition> conditions)
        {
            Conditions = conditions;
        }
    }
}
