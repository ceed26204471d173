using System;
using Xamarin.Forms.Extended;

namespace AlveMex.Forms.Platform.WPF
{
    public static class FileImageSourceExtensions
    {
        /// <summary>
        /// Folder of the open project; file images and icons resolve against it.
        /// </summary>
        public static string ProjectPath { get; set; }

        /// <summary>
        /// A relative Path is taken from ProjectPath, an absolute one as it is; no Path gives null.
        /// </summary>
        public static Uri ToUri(this ExtendedFileImageSource source)
        {
            if (string.IsNullOrEmpty(source.Path))
                return null;

            return new Uri(System.IO.Path.Combine(ProjectPath ?? string.Empty, source.Path), UriKind.RelativeOrAbsolute);
        }
    }
}
