// Stand-in for the phone's AppManagerBase subclass (AndroidAppManager): dialogs and toasts on the console screen, shortcuts in memory, .NET http and ftp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.App;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("AlveMex.Tests")]

namespace AlveMex.HeadlessHost
{
    internal class HeadlessAppManager : AppManagerBase
    {
        readonly ConsoleScreen _screen;
        readonly string _projectPath;
        readonly Dictionary<string, string> _pinnedShortcuts = new Dictionary<string, string>();

        public HeadlessAppManager(ConsoleScreen screen, string projectPath)
        {
            _screen = screen;
            _projectPath = projectPath;
        }

        public override string PackageName => typeof(HeadlessAppManager).Assembly.GetName().Name;

        public override X509Certificate2 CreateCertificateWithPrivateKey(X509Certificate2 certificate, RSA privateKey)
        {
            return certificate.CopyWithPrivateKey(privateKey);
        }

        public override IImageManager CreateImageManager()
        {
            return new ImageManager();
        }

        /// <summary>
        /// As on the phone: MDTM hands the handler the file's time, any other method the response stream.
        /// </summary>
        public override async Task SendFtpRequestAsync(string method, string url, bool enableSsl, NetworkCredential credentials, Func<object, Task> responseHandler, int timeout = -1)
        {
            var request = (FtpWebRequest)WebRequest.Create(url);
            request.EnableSsl = enableSsl;
            request.Method = method;
            request.Credentials = credentials;
            if (timeout != -1)
            {
                request.Timeout = timeout;
                request.ReadWriteTimeout = timeout;
            }

            using (var cts = timeout != -1 ? new CancellationTokenSource(timeout) : new CancellationTokenSource())
            {
                try
                {
                    using (var response = (FtpWebResponse)await request.GetResponseAsync().WithCancellation(cts.Token))
                    {
                        if (method == "MDTM")
                        {
                            await responseHandler(response.LastModified);
                            return;
                        }

                        using (var responseStream = response.GetResponseStream())
                        {
                            await responseHandler(responseStream);
                        }
                    }
                }
                catch
                {
                    if (cts.IsCancellationRequested)
                        request.Abort();
                    throw;
                }
            }
        }

        /// <summary>
        /// There is no web view keeping cookies here.
        /// </summary>
        public override Task DeleteCookies(string uri)
        {
            return Task.CompletedTask;
        }

        public override HttpMessageHandler CreateNativeHttpClientHandler(NetworkCredential credentials, bool useCookies, bool allowAutoRedirect, bool ignoreCertificateErrors, TimeSpan timeout)
        {
            var handler = new HttpClientHandler
            {
                Credentials = credentials,
                UseCookies = useCookies,
                AllowAutoRedirect = allowAutoRedirect
            };
            if (ignoreCertificateErrors)
                handler.ServerCertificateCustomValidationCallback = (request, certificate, chain, errors) => true;
            return handler;
        }

        protected override string GetProjectPath()
        {
            return _projectPath;
        }

        /// <summary>
        /// The view is shown as a modal page under the title with the accept and cancel buttons, so
        /// it can be seen and set like any page; back cancels.
        /// </summary>
        public override async Task<bool> DisplayFormsAlert(string title, string accept, string cancel, VisualElement formsElement)
        {
            var result = new TaskCompletionSource<bool>();
            var buttons = new StackLayout { Orientation = StackOrientation.Horizontal };
            var layout = new StackLayout { Children = { (View)formsElement, buttons } };
            var page = new ContentPage { Title = title, Content = layout };
            foreach (var (text, value) in new[] { (accept, true), (cancel, false) })
            {
                if (string.IsNullOrEmpty(text))
                    continue;
                var button = new Button { Text = text };
                button.Clicked += (s, e) => result.TrySetResult(value);
                buttons.Children.Add(button);
            }
            page.Disappearing += (s, e) => result.TrySetResult(false);

            await Application.Current.MainPage.Navigation.PushModalAsync(page);
            bool accepted = await result.Task;
            if (Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() == page)
                await Application.Current.MainPage.Navigation.PopModalAsync();
            return accepted;
        }

        /// <summary>
        /// The text, or the placeholder when it is empty; null on cancel.
        /// </summary>
        public override async Task<string> DisplayInputAlert(string title, string placeHolder, string accept, string cancel)
        {
            var text = await _screen.Input(title, placeHolder, accept, cancel);
            if (text == null)
                return null;
            return string.IsNullOrEmpty(text) ? placeHolder : text;
        }

        public override Task<bool?> DisplayAlert(string title, string message, string accept, string cancel)
        {
            return _screen.Alert(title, message, accept, cancel);
        }

        public override void DisplayToast(string text)
        {
            _screen.Toast(text);
        }

        /// <summary>
        /// Density-independent units, as the phone reports them.
        /// </summary>
        public override double GetDpiX()
        {
            return 160;
        }

        public override double GetDpiY()
        {
            return 160;
        }

        public override Task<IEnumerable<string>> GetPinnedShortcutUrls()
        {
            return Task.FromResult<IEnumerable<string>>(_pinnedShortcuts.Keys.ToList());
        }

        public override Task<bool> PinShortcut(string title, ExtendedFileImageSource icon, string url)
        {
            _pinnedShortcuts[url] = title;
            _screen.WriteLine("Shortcut pinned: " + title);
            return Task.FromResult(true);
        }

        public override Task<bool> UnpinShortcut(string name, string url)
        {
            return Task.FromResult(_pinnedShortcuts.Remove(url));
        }

        /// <summary>
        /// The text screen has no orientation to lock.
        /// </summary>
        protected override void SetDeviceOrientation(MobileDeviceOrientation orientation)
        {
        }

        /// <summary>
        /// The theme colours of the phone: black or white background.
        /// </summary>
        protected override void SetTheme()
        {
            var darkTheme = IsDarkTheme();
            SetTheme(darkTheme, AccentColor, darkTheme ? "#FF000000" : "#FFFFFFFF", darkTheme ? "#FFFFFFFF" : "#FF000000");
        }

        /// <summary>
        /// The text screen shows no background image and no status or navigation bar.
        /// </summary>
        public override void UpdateBackgroundImage(ExtendedFileImageSource image)
        {
        }

        public override void UpdateStatusBarVisibility(bool isVisible)
        {
        }

        public override void UpdateNavigationBarVisibility(bool isVisible)
        {
        }

        /// <summary>
        /// There is no speech engine: the text is written as a WAV file (16 kHz, 16-bit mono, as the
        /// voice service takes it) of one 80 ms tone a letter, its pitch following the letter, and
        /// silence for the rest, so the audio's length follows the text.
        /// </summary>
        public override async Task ConvertTextToAudio(string text, string filePath, CancellationToken cancellationToken)
        {
            const int rate = 16000, samplesPerLetter = rate * 80 / 1000;
            var samples = new MemoryStream();
            var writer = new BinaryWriter(samples);
            foreach (char letter in text)
                for (int i = 0; i < samplesPerLetter; i++)
                    writer.Write(char.IsLetterOrDigit(letter) ? (short)(8000 * Math.Sin(2 * Math.PI * (200 + 10 * (char.ToLowerInvariant(letter) % 64)) * i / rate)) : (short)0);
            using (var file = File.Create(filePath))
            using (var wav = new BinaryWriter(file))
            {
                wav.Write("RIFF".ToCharArray());
                wav.Write(36 + (int)samples.Length);
                wav.Write("WAVEfmt ".ToCharArray());
                wav.Write(16);
                wav.Write((short)1);
                wav.Write((short)1);
                wav.Write(rate);
                wav.Write(rate * 2);
                wav.Write((short)2);
                wav.Write((short)16);
                wav.Write("data".ToCharArray());
                wav.Write((int)samples.Length);
                wav.Flush();
                samples.Position = 0;
                await samples.CopyToAsync(file, cancellationToken);
            }
        }

        /// <summary>
        /// There is no loudspeaker: the audio is read through and reported.
        /// </summary>
        public override async Task PlayAudio(Stream stream, CancellationToken cancellationToken)
        {
            var buffer = new MemoryStream();
            await stream.CopyToAsync(buffer, cancellationToken);
            _screen.WriteLine("Audio played: " + buffer.Length + " bytes");
        }

        /// <summary>
        /// There is no store here: a purchase is never paid.
        /// </summary>
        public override Task<bool> PurchaseLicense(string productId)
        {
            _screen.WriteLine("Purchase " + productId + ": not paid");
            return Task.FromResult(false);
        }

        /// <summary>
        /// Images are kept as their encoded bytes; there is no native bitmap to free.
        /// </summary>
        class ImageManager : IImageManager
        {
            public object CloneBitmap(object bitmap) => ((byte[])bitmap).Clone();

            public void DisposeNativeBitmap(object bitmap)
            {
            }

            public void DisposeNativeImage(object image)
            {
            }

            public async Task<object> GetNativeBitmap(Stream stream)
            {
                var buffer = new MemoryStream();
                await stream.CopyToAsync(buffer);
                return buffer.ToArray();
            }

            public object GetNativeImage(object bitmap) => ImageSource.FromStream(() => new MemoryStream((byte[])bitmap));
        }
    }
}
