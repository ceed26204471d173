using AlveMex.App.PropertyControllers;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App
{
    /// <summary>
    /// Every shape starts with transparent fill and stroke until a value supplies a color.
    /// </summary>
    internal abstract class ShapeController : ViewController
    {
        protected ShapeController(Shape shape)
            : base(shape)
        {
            AddProperty("Fill", new ColorPropertyController(Shape.FillColorProperty, Color.Transparent));
            AddProperty("Stroke", new ColorPropertyController(Shape.StrokeColorProperty, Color.Transparent));
            // Stroke thickness gets a setter with no default value, unlike fill and stroke.
            AddProperty("StrokeThickness", new ScaledDoublePropertyController(Shape.StrokeThicknessProperty));
        }
    }
}
