using System;
using System.Collections.Generic;
using System.Globalization;
using AlveMex.App.Icons;
using AlveMex.Data;
using AlveMex.Settings;
using Xamarin.Forms;

namespace AlveMex.App
{
	class CompanyLogoIconConverter : IValueConverter
	{
		readonly Dictionary<ISourceInfo, ImageSource> _imageSources;

		public CompanyLogoIconConverter()
		{
			_imageSources = new Dictionary<ISourceInfo, ImageSource>();
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is ISourceInfo source)
			{
				if (!_imageSources.TryGetValue(source, out var imageSource))
				{
					imageSource = ImageSourceCreator.CreateAssetImageSource("brand-logos", source.Logo);
					_imageSources.Add(source, imageSource);
				}
				return imageSource;
			}

			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}

    class HRListViewIconConverter : IValueConverter
    {
        readonly Dictionary<INameAndIcon, Tuple<string, ImageSource>> _imageSources;

        public HRListViewIconConverter()
        {
            _imageSources = new Dictionary<INameAndIcon, Tuple<string, ImageSource>>();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is INameAndIcon iconAndName)
            {
                //We have to cache the ImageSource because of a memory leak on WPF.
                //Since this converter is only being used for ListViews the memory leak will be stopped if we cache it

                //Before we supported asynchronous reading of files we would only read the top X files at a time
                //Now we actually need to cache the ImageSource because it will take a long time to retrieve the ImageSource
                _imageSources.TryGetValue(iconAndName, out var existingImage);
                if (existingImage == null || existingImage.Item1 != iconAndName.Icon)
                {
                    existingImage = new Tuple<string, ImageSource>(iconAndName.Icon, ImageSourceCreator.CreateProjectIcon(iconAndName.Icon));
                    _imageSources[iconAndName] = existingImage;
                }

                return existingImage.Item2;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Shows a value as text, or the given default text when the value is empty.
    /// </summary>
    class StringFormatConverter : IValueConverter
    {
        private readonly string _defaultText;

        public StringFormatConverter(string defaultText)
        {
            _defaultText = defaultText;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value?.ToString();
            return string.IsNullOrEmpty(text) ? _defaultText : text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
