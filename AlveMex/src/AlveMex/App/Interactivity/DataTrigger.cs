/*
 * Stores a data trigger's binding, comparison value and regex flag; the binding is kept as an
 * untyped object and nothing here evaluates it.
 */
namespace AlveMex.App.Interactivity
{
    internal class DataTrigger : TriggerBase
    {
        internal string Value { get; }
        internal object Binding { get; }
        internal bool IsRegularExpression { get; }

        public DataTrigger(object binding, string value, bool isRegularExpression)
        {
            this.Binding = binding;
            this.Value = value;
            this.IsRegularExpression = isRegularExpression;
        }
    }
}
