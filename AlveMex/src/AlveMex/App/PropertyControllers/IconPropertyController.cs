/*
 * Turns an icon name into an ImageSource, creating each source once per name and reusing it from a
 * per-controller cache.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace AlveMex.App.PropertyControllers
{
	class IconPropertyController : PropertyControllerBase
	{
		private Dictionary<string, ImageSource> _imageSources = new Dictionary<string, ImageSource>();
		private string _lastConvert;

		public IconPropertyController(BindableProperty property) : base(property, true)
		{
		}

		protected override object ConvertBack(object value)
		{
			// Returns the name from the latest Convert call, whatever value is passed in.
			return _lastConvert;
		}

		protected override object Convert(object value)
		{
			var imgName = value as string;
			// Recorded before the empty check, so a null or empty name is what ConvertBack returns
			// next.
			_lastConvert = imgName;

			if (!string.IsNullOrEmpty(imgName))
			{
				if (!_imageSources.TryGetValue(imgName, out var resultValue))
				{
					resultValue = ImageSourceCreator.CreateProjectIcon(imgName);
					_imageSources.Add(imgName, resultValue);
				}

				return resultValue;
			}

			return null;
		}
	}
}
