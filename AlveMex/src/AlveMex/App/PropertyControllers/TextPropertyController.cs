/*
 * Uses the base controller's behaviour unchanged, passing false as the second constructor argument
 * where StringPropertyController passes true.
 */
namespace AlveMex.App.PropertyControllers
{
    using Xamarin.Forms;

    internal class TextPropertyController : PropertyControllerBase
    {
        public TextPropertyController(BindableProperty property)
            : base(property, false)
        {
        }
    }
}
