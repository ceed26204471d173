/*
 * Turns icon names and file names into image sources. Web URLs become a placeholder with a loader
 * symbol. Names known to the font icon factory become glyph sources. Any other name is treated as
 * a project image file.
 */
using System;
using System.IO;
using AlveMex.App.Icons;
using AlveMex.Data;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App
{
	static class ImageSourceCreator
	{
		public static ImageSource CreateProjectIcon(string name)
		{
			if (!String.IsNullOrEmpty(name))
			{
				if (name.StartsWith("http://") || name.StartsWith("https://"))
				{
					return FontIconFactory.GetPlaceholderIconSource(name, FontSymbol.AppLoader);
				}
				else if (FontIconFactory.TryGetFontIcon(name, out var fontFamily, out var glyph))
				{
					return new FontIconSource { FontFamily = fontFamily, Glyph = glyph };
				}
				else
				{
					return CreateProjectImage(name);
				}
			}

			return null;
		}

		internal static ExtendedFileImageSource CreateAssetImageSource(string fileName)
		{
			return new ExtendedFileImageSource
			{
				IsAsset = true,
				Path = fileName,
				FileName = fileName
			};
		}

		internal static ExtendedFileImageSource CreateAssetImageSource(string directory, string fileName)
		{
			return new ExtendedFileImageSource
			{
				IsAsset = true,
				Path = Path.Combine(directory, fileName),
				FileName = fileName
			};
		}

		internal static ExtendedFileImageSource CreateProjectImage(string fileName)
		{ 
			//Add ** to the beginning of a fileName to load it from the AutoGenImagesDirectory!
			var image = new ExtendedFileImageSource();
			// In auto-gen mode, a "**" name has the prefix removed and loads from the project
			// images folder, while other names load from the "autogen-images" assets. Outside
			// auto-gen mode, every name loads from the project folder unchanged.
			bool isAsset = false;
			if (App.Current.Manager.IsAutoGen)
			{
				if (fileName.StartsWith("**"))
					fileName = fileName.Substring("**".Length);
				else
					isAsset = true;
			}
            
            if(isAsset)
			{
				image.Path = System.IO.Path.Combine("autogen-images", fileName);
				image.IsAsset = true;
			}
			else
			{
				image.Path = System.IO.Path.Combine(App.Current.Manager.GetProjectImagesPath(), fileName);
				image.IsAsset = false;
			}

            // FileName never keeps the "**" prefix.
            image.FileName = fileName;
			return image;
		}
	}
}
