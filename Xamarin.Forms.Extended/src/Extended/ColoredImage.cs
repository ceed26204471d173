namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// An Image whose pixels are tinted with ImageColor (Color.Default keeps them as they are).
    /// </summary>
    public class ColoredImage : Image
    {
        public static readonly BindableProperty ImageColorProperty = BindableProperty.Create(nameof(ImageColor), typeof(Color), typeof(ColoredImage), Color.Default, BindingMode.TwoWay);

        public Color ImageColor
        {
            get { return (Color)GetValue(ImageColorProperty); }
            set { SetValue(ImageColorProperty, value); }
        }
    }
}
