using System.ComponentModel;
using System.Windows;

namespace AlveMex.Controls
{
    /// <summary>
    /// Button drawn as an image (Data.ImageButton). The image is kept as its project path.
    /// </summary>
    public class ImageButton : SimpleControl
    {
        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(string), typeof(ImageButton));

        [Category("Common")]
        public string Image
        {
            get => (string)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }
    }
}
