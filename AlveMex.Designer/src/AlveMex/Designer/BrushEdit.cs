/*
 * A ColorEdit that also offers its Color as a Brush. The Brush comes from a one-way binding to the
 * control's own Color through ColorToBrushConverter.
 */
using App.Converters;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace AlveMex.Designer
{
    public class BrushEdit : ColorEdit
    {
        public static readonly DependencyProperty BrushProperty = DependencyProperty.Register("Brush", typeof(Brush), typeof(BrushEdit));

        public Brush Brush
        {
            get { return (Brush)GetValue(BrushProperty); }
            set { SetValue(BrushProperty, value); }
        }
        public BrushEdit()
        {
            // Values flow from Color to Brush only. When the converter yields null,
            // TargetNullValue makes the Brush Transparent.
            SetBinding(BrushProperty, new Binding("Color") { Source = this, Mode = BindingMode.OneWay, TargetNullValue = System.Windows.Media.Brushes.Transparent, Converter = new ColorToBrushConverter() });
        }
    }
}
