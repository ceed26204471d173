using AlveMex.App.PropertyControllers;
using Xamarin.Forms;

namespace AlveMex.App
{
    /// <summary>
    /// A control placed in a layout (BaseControl): margin, alignment and background.
    /// </summary>
    internal abstract class ViewController : VisualElementController
    {
        public View View => (View)Element;

        protected ViewController(View view)
            : base(view)
        {
            AddProperty(nameof(View.Margin), new ThicknessPropertyController(View.MarginProperty));
            AddProperty("HorizontalAlignment", new HorizontalAlignmentPropertyController(View.HorizontalOptionsProperty));
            AddProperty("VerticalAlignment", new VerticalAlignmentPropertyController(View.VerticalOptionsProperty));
            AddProperty("Background", new ColorPropertyController(VisualElement.BackgroundColorProperty, Color.Transparent));
        }

        /// <summary>
        /// The Forms view that is placed in the parent layout.
        /// </summary>
        public virtual View GetView()
        {
            return View;
        }
    }
}
