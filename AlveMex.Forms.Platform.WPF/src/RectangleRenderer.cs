/*
 * Registers a renderer that draws the extended Rectangle element as a WPF Rectangle, with fill and
 * stroke handled by ShapeRenderer.
 */
using System.Windows.Shapes;
using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;
using FExtended = Xamarin.Forms.Extended;

[assembly: ExportRenderer(typeof(FExtended.Rectangle), typeof(RectangleRenderer))]

internal sealed class RectangleRenderer : ShapeRenderer
{
    protected override Shape CreateShape()
    {
        return new System.Windows.Shapes.Rectangle();
    }
}
