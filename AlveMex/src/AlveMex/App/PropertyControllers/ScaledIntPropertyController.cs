/*
 * Integer counterpart of the scaled double controller. Convert multiplies by App.Current.Scale and
 * ConvertBack divides, and each cast back to int truncates toward zero. If Scale is 1.5, then 5
 * becomes 7 and 7 converts back to 4, so the round trip can lose a unit. Variable strings that
 * don't parse as an int give the constructor's defaultNullValue.
 */
namespace AlveMex.App.PropertyControllers
{
    using Xamarin.Forms;

    internal class ScaledIntPropertyController : PropertyControllerBase
    {
        private int _defaultNullValue;

        public override object TargetNullValue
        {
            get { return _defaultNullValue; }
        }

        public ScaledIntPropertyController(BindableProperty property, int defaultNullValue)
            : base(property, true)
        {
            _defaultNullValue = defaultNullValue;
        }

        protected override object Convert(object value)
        {
            return (int)((int)value * App.Current.Scale);
        }

        protected override object ConvertBack(object value)
        {
            return (int)((int)value / App.Current.Scale);
        }

        protected override object ConvertFromVariableString(string value)
        {
            if (int.TryParse(value, out var newValue))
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
            return XamlConverters.ConvertStringToInteger(value);
        }
    }
}
