/*
 * Scales an integer property by the app's medium zoom factor in both directions and restores
 * persisted text, falling back to the constructor's default.
 */
using Xamarin.Forms;

namespace AlveMex.App
{
	internal sealed class ScaledIntegerConverter : PropertyBinding2
	{
		private int defaultValue;

		public ScaledIntegerConverter(BindableProperty visualBinding, int defaultValue)
			: base(visualBinding, true)
		{
			this.defaultValue = defaultValue;
		}

		public override object DefaultValue()
		{
			return defaultValue;
		}

		protected override object Convert(object value)
		{
			// With a factor of 2, 10 becomes 20, and ConvertBack divides 20 back to 10.
			return (int)((int)value * App.Current.MediumZoomFactor());
		}

		protected override object ConvertBack(object value)
		{
			return (int)((int)value / App.Current.MediumZoomFactor());
		}

		protected override object ParseOrDefault(string persistence)
		{
			// Null or non-numeric text fails TryParse and yields the default.
			if( int.TryParse(persistence, out int value))
			{
				return value;
			}
			else
			{
				return DefaultValue();
			}
		}

		public override object ConvertFromString(string input)
		{
			return XamlConverters.ConvertStringToInteger(input);
		}
	}
}
