/*
 * Turns an image name into an ExtendedFileImageSource through
 * ImageSourceCreator.CreateProjectImage and caches one source per name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App.PropertyControllers
{
	class ImageSourcePropertyController : PropertyControllerBase
	{
		/// <summary>
		/// Never emptied, so each distinct name that is converted stays cached while the controller
		/// lives.
		/// </summary>
		private Dictionary<string, Xamarin.Forms.Extended.ExtendedFileImageSource> _imageSources = new Dictionary<string, Xamarin.Forms.Extended.ExtendedFileImageSource>();
		private string _lastConvert;

		public ImageSourcePropertyController(BindableProperty property) : base(property, true)
		{
		}

		protected override object ConvertBack(object value)
		{
			// Gives back the last converted name rather than deriving it from value. A null or
			// empty name gives no image but is still recorded.
			return _lastConvert;
		}

		protected override object Convert(object value)
		{
			var imgName = value as string;
			_lastConvert = imgName;

			if (!string.IsNullOrEmpty(imgName))
			{
				if (!_imageSources.TryGetValue(imgName, out var resultValue))
				{
					resultValue = ImageSourceCreator.CreateProjectImage(imgName);
					_imageSources.Add(imgName, resultValue);
				}

				return resultValue;
			}

			return null;
		}
	}
}
