using Xamarin.Forms.Extended;
using AlveMex.App;

/// <summary>
/// The shape style wraps a new Ellipse, so each item owns its own shape.
/// </summary>
internal sealed class EllipseController : ShapeController
{
    public EllipseController() : base(new Ellipse())
    {

    }

}
