/*
 * Names one image of the project and builds its file path from three parts: a static root
 * directory shared by every item, the image folder from GeneralResources, and the image name. A
 * static default value, also shared, is combined with the name to form a label.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;

namespace App.Converters {
    public sealed class ImageItem : DependencyObject {
        private string imageName;

        /// <summary>
        /// The field is static, so one default value is shared by all ImageItem instances.
        /// </summary>
        private static object defaultValue;

        public ImageItem() {
        }

        public ImageItem(string name) {
            ImageName = name;
        }

        public string ImageName {
            get {
                return imageName;
            }
            set {
                imageName = value;
            }
        }

        /// <summary>
        /// The open project's folder, set when the image list is read.
        /// </summary>
        public static string RootDirectory { get; set; }

        /// <summary>
        /// The image file in the project's image folder.
        /// </summary>
        public string FullPath {
            get {
                // Path.Combine throws if RootDirectory or ImageName is null, so RootDirectory must
                // be set before this is read. For example, root C:\Proj and name logo.png give
                // C:\Proj, then the image folder, then logo.png.
                return System.IO.Path.Combine(RootDirectory, global::GeneralResources.GeneralResources.ImageFolder, ImageName);
            }
        }

        public static object GetDefaultValue() {
            return defaultValue;
        }

        public static void SetDefaultValue(object a) {
            defaultValue = a;
        }

        /// <summary>
        /// Returns the bare image name, so a list that shows the item without a template shows its
        /// name.
        /// </summary>
        public override string ToString() {
            return ImageName;
        }

        public string FormatLabel() {
            // Placeholder 0 in the format string receives the shared default value and placeholder
            // 1 receives the image name.
            return string.Format(StringTable.qt(1892156663), GetDefaultValue(), ImageName);
        }
    }
}
