/*
 * Base renderer for extended shape elements. Subclasses supply the native WPF Shape through
 * CreateShape. Fill, stroke color and stroke thickness are copied into it on attach and again
 * whenever the matching element property changes.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Shapes;
using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;
using FExtended = Xamarin.Forms.Extended;

internal abstract class ShapeRenderer : ViewRenderer<FExtended.Shape, Shape>
{
    protected override void UpdateBackground()
    {
        // this renderer ignore the Background property
    }
    protected override void UpdateBackgroundColor()
    {
        // this renderer ignore the BackgroundColor property
    }
    protected override void OnElementChanged(Xamarin.Forms.Platform.WPF.ElementChangedEventArgs<FExtended.Shape> e)
    {
        base.OnElementChanged(e);

        if (e.NewElement != null)
        {
            // CreateShape runs only when there is no control yet, so attaching another element
            // keeps the same shape.
            if (Control == null)
                SetNativeControl(CreateShape());
            Control.Fill = Element.FillColor.ToBrush();
            Control.Stroke = Element.StrokeColor.ToBrush();
            Control.StrokeThickness = Element.StrokeThickness;
        }
    }

    protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        base.OnElementPropertyChanged(sender, e);
        if (e.PropertyName == FExtended.Shape.FillColorProperty.PropertyName)
        {
            Control.Fill = Element.FillColor.ToBrush();
        }
        else if (e.PropertyName == FExtended.Shape.StrokeColorProperty.PropertyName)
        {
            Control.Stroke = Element.StrokeColor.ToBrush();
        }
        else if (e.PropertyName == FExtended.Shape.StrokeThicknessProperty.PropertyName)
        {
            Control.StrokeThickness = Element.StrokeThickness;
        }
    }

    protected abstract Shape CreateShape();
}
