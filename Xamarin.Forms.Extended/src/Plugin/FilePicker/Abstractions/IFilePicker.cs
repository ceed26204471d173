using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Plugin.FilePicker.Abstractions
{
    /// <summary>
    /// getSaveData is a delegate, so the bytes are produced only when the implementation calls it.
    /// </summary>
    public interface IFilePicker
    {
        Task<Stream> PickFile(string fileTypeExtension, VisualElement element);

        Task<bool> SaveFile(string suggestedFileName, string fileTypeName, string fileTypeExtension, System.Func<byte[]> getSaveData, VisualElement element);
    }
}
