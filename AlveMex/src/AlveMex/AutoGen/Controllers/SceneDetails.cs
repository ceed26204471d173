/*
 * Builds a scene detail page from a single centered 192-unit lightbulb button whose "Clicked"
 * trigger targets "@Device.Scene" and passes no value arguments. The button goes to the inherited
 * CreateNonScrollablePage rather than into a ScrollViewer.
 */
using AlveMex.AutoGen;
using AlveMex.Data;
using Label = AlveMex.Data.Label;

namespace AlveMex.AutoGen.Controllers
{
    class SceneDetails : BaseController
    {
        public AlveMexContentPage CreateDetailsPage()
        {
            var deviceBindingPath = "@Device.Scene";

            var activateButton = new Button
            {
                Width = "192",
                Height = "192",
                Icon = FontSymbol.Lightbulb.ToString(),
                IconSize = "80",
                HorizontalAlignment = "Center",
                VerticalAlignment = "Center"
            };
            activateButton.AddEventTrigger("Clicked", deviceBindingPath, null, null);

            return CreateNonScrollablePage(activateButton);
        }
    }
}
