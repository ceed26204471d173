/*
 * Holds read-only data for one condition: a binding, a comparison string and a regular-expression
 * flag; nothing in this class evaluates them.
 */
using AlveMex.App.PropertyControllers;

namespace AlveMex.App.Interactivity
{
    internal class Condition
    {
        internal string Value { get; }
        internal IBinding Binding { get; }
        internal bool IsRegularExpression { get; }

        public Condition(IBinding variable, string value, bool isRegularExpression)
        {
            Binding = variable;
            Value = value;
            IsRegularExpression = isRegularExpression;
        }
    }
}
