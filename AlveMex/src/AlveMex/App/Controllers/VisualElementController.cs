using AlveMex.App.PropertyControllers;
using Xamarin.Forms;

namespace AlveMex.App
{
    /// <summary>
    /// The properties every visual element has (VisualElementBase).
    /// </summary>
    internal abstract class VisualElementController : ElementController
    {
        public VisualElement VisualElement => (VisualElement)Element;

        protected VisualElementController(VisualElement element)
            : base(element)
        {
            AddProperty(nameof(Data.VisualElementBase.Width), new ScaledDoublePropertyController(VisualElement.WidthRequestProperty));
            AddProperty(nameof(Data.VisualElementBase.Height), new ScaledDoublePropertyController(VisualElement.HeightRequestProperty));
            AddProperty(nameof(Data.VisualElementBase.Opacity), new DoublePropertyController(VisualElement.OpacityProperty));
            AddProperty(nameof(Data.VisualElementBase.Rotation), new DoublePropertyController(VisualElement.RotationProperty));
            AddProperty(nameof(Data.VisualElementBase.IsHitTestVisible), new InverseBooleanPropertyController(VisualElement.InputTransparentProperty));
            AddProperty(nameof(Data.VisualElementBase.IsVisible), new BooleanPropertyController(VisualElement.IsVisibleProperty));
            AddProperty(nameof(Data.VisualElementBase.IsEnabled), new BooleanPropertyController(VisualElement.IsEnabledProperty));
        }
    }
}
