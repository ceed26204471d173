/*
 * Translates the texts Fill, Uniform and UniformToFill to Aspect and back.
 */
using Xamarin.Forms;

namespace AlveMex.App.PropertyControllers
{
	class ImageStretchPropertyController : PropertyControllerBase
	{
		public ImageStretchPropertyController(BindableProperty property) : base(property, true)
		{
		}

		protected override object ConvertBack(object value)
		{
			// Uniform corresponds to AspectFit and UniformToFill to AspectFill, and anything
			// unrecognised is treated as Uniform in both directions.
			switch ((Aspect)value)
			{
				case Aspect.Fill:
					return "Fill";
				case Aspect.AspectFit:
					return "Uniform";
				case Aspect.AspectFill:
					return "UniformToFill";
				default:
					return "Uniform";
			}
		}

		protected override object Convert(object value)
		{
			// Matching is case-sensitive, so "uniform" also falls back to AspectFit.
			switch ((string)value)
			{
				case "Fill":
					return Aspect.Fill;
				case "Uniform":
					return Aspect.AspectFit;
				case "UniformToFill":
					return Aspect.AspectFill;
				default:
					return Aspect.AspectFit;
			}
		}
	}
}
