using System.Threading.Tasks;
using Xamarin.Forms;

namespace AlveMex.App.Pages
{
    /// <summary>
    /// The navigation of the detail area that the app and the scripts use.
    /// </summary>
    internal interface IMainPage
    {
        Task ReplaceRoot(string fileName);
        Task ReplaceRoot(Page newRoot);
        Task OpenPage(string fileName, string deviceContext = null);
        Task ClosePage();
        Task GoToGroup(string group);
        Task OpenDeviceDetails(string device);
        Task CloseDeviceDetails(string device);
    }
}
