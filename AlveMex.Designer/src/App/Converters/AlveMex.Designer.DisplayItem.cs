/*
 * Holds one entry for display: a caption, a text, an image name and an arbitrary value. Two helper
 * methods turn the presence or absence of the image name and the caption into a Visibility, so a
 * template can hide the parts that are empty.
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
using ICSharpCode.WpfDesign;

namespace App.Converters {
    public sealed class DisplayItem {
        private string caption;

        private string text;

        private string image;

        private object value;

        public DisplayItem() {
        }

        public string GetCaption() {
            return caption;
        }

        public void SetCaption(string a) {
            caption = a;
        }

        public string Text {
            get {
                return text;
            }
            set {
                text = value;
            }
        }

        public string Image {
            get {
                return image;
            }
            set {
                image = value;
            }
        }

        public object Value {
            get {
                return value;
            }
            set {
                this.value = value;
            }
        }

        /// <summary>
        /// Both a null and an empty image name give Collapsed, which also removes the image's
        /// layout space instead of leaving a blank gap.
        /// </summary>
        public Visibility ImageVisibility() {
            if (string.IsNullOrEmpty(Image)) {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        /// <summary>
        /// This result depends on the caption, not on the Text property, so an item with text but
        /// an empty caption still gets Collapsed.
        /// </summary>
        public Visibility TextVisibility() {
            if (string.IsNullOrEmpty(GetCaption())) {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }
    }
}
