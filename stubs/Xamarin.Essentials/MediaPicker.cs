// Stand-in for Xamarin.Essentials MediaPicker: there is no photo picker here, so picking ends as if cancelled.
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
            FileName = Path.GetFileName(fullPath);
        }

        public string FullPath { get; }

        public string FileName { get; set; }

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public static class MediaPicker
    {
        public static Task<FileResult> PickPhotoAsync() => Task.FromResult<FileResult>(null);
    }
}
