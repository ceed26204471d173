/*
 * Extends the color control with a Brush dependency property that is bound two-way to the
 * control's own Value and converts between color and brush.
 */
using System.Windows;
using System.Windows.Data;
using App.Converters;

public sealed class BrushHost : ColorControl
{
    public BrushHost()
    {
        // When Value is null, Brush shows Transparent.
        SetBinding(brushProperty, new Binding("Value")
        {
            Source = this,
            Mode = BindingMode.TwoWay,
            TargetNullValue = System.Windows.Media.Brushes.Transparent,
            Converter = new ColorToBrushConverter()
        });
    }

    /// <summary>
    /// Registered under the name Brush, so the CLR property below wraps it.
    /// </summary>
    public static readonly DependencyProperty brushProperty = DependencyProperty.Register(nameof(Brush), typeof(System.Windows.Media.Brush), typeof(BrushHost));

    public System.Windows.Media.Brush Brush
    {
        get
        {
            return (System.Windows.Media.Brush)GetValue(brushProperty);
        }
        set
        {
            SetValue(brushProperty, value);
        }
    }
}
