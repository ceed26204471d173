namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// An image already decoded by the platform (a bitmap or drawable in Source), loaded from Uri.
    /// </summary>
    public class NativeImageSource : ImageSource
    {
        public NativeImageSource(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; }

        public object Source { get; set; }
    }
}
