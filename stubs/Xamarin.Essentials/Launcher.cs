// Stand-in for Xamarin.Essentials Launcher: there is no browser or app to open here, so it reports the URI on the console.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            Console.WriteLine("Open " + uri.AbsoluteUri);
            return Task.CompletedTask;
        }
    }
}
