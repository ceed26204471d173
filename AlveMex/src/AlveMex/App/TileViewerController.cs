/*
 * Page viewer whose content is a ContentButton. OpenDetails asks the app's detail page to show
 * details for this tile's current device context.
 */
using System.Threading.Tasks;
using Xamarin.Forms.Extended;

namespace AlveMex.App
{
    internal class TileViewerController : PageViewerController
    {
        public TileViewerController()
            : base(new ContentButton())
        { }

        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true)]
        public async Task OpenDetails()
        {
            await App.Current.DetailPage.OpenDeviceDetails(DeviceContext);
        }
    }
}
