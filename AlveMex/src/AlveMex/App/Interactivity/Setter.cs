/*
 * Pairs a property name with the PropertyValue to apply, plus a writable ActualValue for callers
 * to store a result.
 */
namespace AlveMex.App.Interactivity
{
    internal class Setter
    {
        public string Property { get; }

        public object ActualValue { get; set; }

        public PropertyValue PropertyValue { get; }

        #region Constructors

        public Setter(string property, PropertyValue value)
        {
            Property = property;
            PropertyValue = value;
        }

        #endregion
    }
}
