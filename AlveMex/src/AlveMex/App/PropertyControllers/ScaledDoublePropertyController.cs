/*
 * Property controller for double-valued bindable properties that are scaled by the app's Scale.
 * Convert multiplies by App.Current.Scale and ConvertBack divides by it, so with a Scale of 2 a
 * value of 10 becomes 20 and 20 converts back to 10. Variable strings that don't parse as a double
 * fall back to TargetNullValue.
 */
namespace AlveMex.App.PropertyControllers
{
    using Xamarin.Forms;

    internal class ScaledDoublePropertyController : PropertyControllerBase
    {
        /// <summary>
        /// Set only by the constructor that takes nullValue; while it has no value the base
        /// TargetNullValue is used.
        /// </summary>
        private double? _overrideNullValue;

        public override object TargetNullValue
        {
            get
            {
                if (_overrideNullValue.HasValue)
                {
                    return _overrideNullValue.Value;
                }
                else
                {
                    return base.TargetNullValue;
                }
            }
        }

        public ScaledDoublePropertyController(BindableProperty property, double nullValue)
            : base(property, true)
        {
            _overrideNullValue = nullValue;
        }

        public ScaledDoublePropertyController(BindableProperty property)
            : base(property, true)
        {
        }

        protected override object Convert(object value)
        {
            return (double)value * App.Current.Scale;
        }

        protected override object ConvertBack(object value)
        {
            return (double)value / App.Current.Scale;
        }

        protected override object ConvertFromVariableString(string value)
        {
            if (double.TryParse(value, out var newValue))
            {
                return newValue;
            }
            else
            {
                return this.TargetNullValue;
            }
        }

        public override object ConvertFromXamlString(string value)
        {
            return XamlConverters.ConvertStringToDouble(value);
        }
    }
}
