using Xamarin.Forms.Extended;

/// <summary>
/// The shape style wraps a new Ellipse, so each item owns its own shape.
/// </summary>
internal sealed class EllipseItem : ShapeStyleBase
{
    public EllipseItem() : base(new Ellipse())
    {

    }

}
