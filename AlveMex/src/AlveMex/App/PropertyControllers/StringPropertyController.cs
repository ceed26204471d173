/*
 * Uses the base controller's behaviour unchanged, passing true as the second constructor argument.
 */
namespace AlveMex.App.PropertyControllers
{
    using Xamarin.Forms;

    internal class StringPropertyController : PropertyControllerBase
    {
        public StringPropertyController(BindableProperty property)
            : base(property, true)
        {
        }
    }
}
