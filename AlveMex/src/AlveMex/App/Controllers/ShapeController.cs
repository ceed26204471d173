using System;
using AlveMex.App.PropertyControllers;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App;

[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false, Inherited = false)]
sealed class AssemblyFlagAttribute : Attribute
{
	private bool isCompactFramework;
	private bool isBackward;

	/// <summary>
	/// The constructor argument only sets the default flag; Enabled always starts true.
	/// </summary>
	public AssemblyFlagAttribute(bool enabledByDefault)
	{
		isCompactFramework = enabledByDefault;
		isBackward = true;
	}

	public bool IsEnabledByDefault()
	{
		return isCompactFramework;
	}

	public bool Enabled
	{
		get { return isBackward; }
		set { isBackward = value; }
	}
}


/// <summary>
/// Every shape starts with transparent fill and stroke until a binding supplies a color.
/// </summary>
abstract class ShapeController : ViewController
{
	protected ShapeController(Shape shape) : base(shape)
	{
		this.AddProperty("Fill", new ColorPropertyController(Shape.FillColorProperty, Color.Transparent));
		this.AddProperty("Stroke", new ColorPropertyController(Shape.StrokeColorProperty, Color.Transparent));
		// Stroke thickness gets a setter with no default value, unlike fill and stroke.
		this.AddProperty("StrokeThickness", new ScaledDoublePropertyController(Shape.StrokeThicknessProperty));
	}
}
