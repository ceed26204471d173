/*
 * A single-property trigger: it names a property, holds a PropertyValue and keeps a writable
 * ActualValue, while its setters come from TriggerBase.
 */
namespace AlveMex.App.Interactivity
{
    internal class Trigger : TriggerBase
    {
        #region Properties

        internal string Property { get; }

        internal PropertyValue PropertyValue { get; }

        internal object ActualValue { get; set; }

        #endregion

        #region Constructors

        public Trigger(string property, PropertyValue propertyValue)
        {
            Property = property;
            PropertyValue = propertyValue;
        }

        #endregion
    }
}
