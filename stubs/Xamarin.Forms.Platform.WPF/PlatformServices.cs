// Stand-in for Xamarin.Forms.Platform.WPF: the platform services, device info and system resources that Forms.Init sets, on the WPF dispatcher.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using AlveMex.HeadlessHost;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.WPF
{
    internal class WPFPlatformServices : IPlatformServices
    {
        static readonly HttpClient s_httpClient = new HttpClient();
        readonly Dispatcher _dispatcher;

        public WPFPlatformServices(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public bool IsInvokeRequired => !_dispatcher.CheckAccess();

        public string RuntimePlatform => Device.WPF;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _dispatcher.BeginInvoke(action);

        public Ticker CreateTicker() => new WPFTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            var bytes = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return string.Concat(bytes.Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 12;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 18;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 46;
                case NamedSize.Subtitle: return 20;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await s_httpClient.GetAsync(uri, cancellationToken);
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStreamAsync();
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Xamarin.Forms.Platform.WPF", "IsolatedStorage"));

        public void OpenUriAction(Uri uri) => System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(uri.ToString()) { UseShellExecute = true });

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var timer = new DispatcherTimer(DispatcherPriority.Normal, _dispatcher) { Interval = interval };
            timer.Tick += (sender, e) =>
            {
                if (!callback())
                    timer.Stop();
            };
            timer.Start();
        }

        public void QuitApplication() => System.Windows.Application.Current?.Shutdown();

        /// <summary>The size the element's renderer asks for; nothing without a renderer.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            return RendererStore.GetRenderer(view)?.GetDesiredSize(widthConstraint, heightConstraint) ?? new SizeRequest();
        }
    }

    /// <summary>The size of the simulator's screen is set by the designer; this is the window's screen.</summary>
    internal class WPFDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(System.Windows.SystemParameters.PrimaryScreenWidth * ScalingFactor, System.Windows.SystemParameters.PrimaryScreenHeight * ScalingFactor);

        public override Size ScaledScreenSize => new Size(System.Windows.SystemParameters.PrimaryScreenWidth, System.Windows.SystemParameters.PrimaryScreenHeight);

        public override double ScalingFactor => 1;
    }

    /// <summary>Animation frames every 16 ms on the dispatcher.</summary>
    internal class WPFTicker : Ticker
    {
        readonly DispatcherTimer _timer;

        public WPFTicker()
        {
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(16) };
            _timer.Tick += (sender, e) => SendSignals();
        }

        protected override void EnableTimer() => _timer.Start();

        protected override void DisableTimer() => _timer.Stop();
    }
}
