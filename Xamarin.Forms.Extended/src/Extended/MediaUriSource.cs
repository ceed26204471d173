using System;
namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// Uri and IsLocalFile are stored exactly as given. Nothing checks that they agree.
    /// </summary>
    public class MediaUriSource : IMediaSource
    {
        public string Uri { get; }
        public bool IsLocalFile { get; }

        public MediaUriSource(string uri, bool localFile)
        {
            Uri = uri;
            IsLocalFile = localFile;
        }
    }
}
