namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// A plain figure filling its bounds with FillColor, outlined StrokeThickness wide in
    /// StrokeColor. Rectangle and Ellipse say which figure.
    /// </summary>
    public abstract class Shape : View
    {
        public static readonly BindableProperty FillColorProperty = BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(Shape), Color.Default, BindingMode.TwoWay);
        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(Shape), Color.Default, BindingMode.TwoWay);
        public static readonly BindableProperty StrokeThicknessProperty = BindableProperty.Create(nameof(StrokeThickness), typeof(double), typeof(Shape), 0d, BindingMode.TwoWay);

        public Color FillColor
        {
            get { return (Color)GetValue(FillColorProperty); }
            set { SetValue(FillColorProperty, value); }
        }

        public Color StrokeColor
        {
            get { return (Color)GetValue(StrokeColorProperty); }
            set { SetValue(StrokeColorProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }
    }

    public class Rectangle : Shape
    {
    }

    public class Ellipse : Shape
    {
    }
}
