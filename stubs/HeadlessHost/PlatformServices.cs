// Stand-in for the Xamarin.Forms platform (Forms.Init of a phone): platform services, device info, ticker and system resources on the main loop.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace AlveMex.HeadlessHost
{
    public class PlatformServices : IPlatformServices
    {
        static readonly HttpClient s_httpClient = new HttpClient();
        readonly MainLoop _loop;

        public PlatformServices(MainLoop loop)
        {
            _loop = loop;
        }

        /// <summary>
        /// Does what Forms.Init does on a phone: sets the platform services and the device info,
        /// and registers the system resources. Returns the main loop the app runs on.
        /// </summary>
        public static MainLoop Init()
        {
            var loop = new MainLoop();
            Device.PlatformServices = new PlatformServices(loop);
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            return loop;
        }

        public bool IsInvokeRequired => !_loop.IsOnLoop;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

        public void BeginInvokeOnMainThread(Action action) => _loop.Post(action);

        public Ticker CreateTicker() => new LoopTicker(_loop);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            var bytes = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return string.Concat(bytes.Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// The sizes of the Android platform.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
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

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStorage(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AlveMex.HeadlessHost", "IsolatedStorage"));

        public void OpenUriAction(Uri uri) => Console.WriteLine("Open " + uri);

        // A running timer is held here, so the collector does not end it.
        readonly System.Collections.Generic.HashSet<Timer> _timers = new System.Collections.Generic.HashSet<Timer>();

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _loop.Post(() =>
            {
                if (timer != null && !callback())
                {
                    lock (_timers)
                        _timers.Remove(timer);
                    timer.Dispose();
                    timer = null;
                }
            }), null, Timeout.Infinite, Timeout.Infinite);
            lock (_timers)
                _timers.Add(timer);
            timer.Change(interval, interval);
        }

        public void QuitApplication() => Environment.Exit(0);

        /// <summary>
        /// The public property of that name, the most derived where a view hides its base's.
        /// </summary>
        internal static PropertyInfo Property(object item, string name)
        {
            return item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
        }

        /// <summary>
        /// There is nothing native to measure: a text takes half its font size a character and a
        /// line of 1.2 font sizes, anything else its requested size.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var text = Property(view, "Text")?.GetValue(view) as string;
            var fontSize = Property(view, "FontSize")?.GetValue(view) is double f && f > 0 ? f : 14;
            var width = text != null ? text.Length * fontSize * 0.5 : Math.Max(view.WidthRequest, 0);
            var height = text != null ? fontSize * 1.2 : Math.Max(view.HeightRequest, 0);
            return new SizeRequest(new Size(Math.Min(width, widthConstraint), Math.Min(height, heightConstraint)));
        }
    }

    /// <summary>
    /// A phone screen of 360 x 640 units at 2 pixels a unit.
    /// </summary>
    public class HeadlessDeviceInfo : DeviceInfo
    {
        public HeadlessDeviceInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(ScaledScreenSize.Width * ScalingFactor, ScaledScreenSize.Height * ScalingFactor);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 2;
    }

    /// <summary>
    /// Animation frames every 16 ms, run on the main loop.
    /// </summary>
    class LoopTicker : Ticker
    {
        readonly MainLoop _loop;
        Timer _timer;

        public LoopTicker(MainLoop loop)
        {
            _loop = loop;
        }

        protected override void EnableTimer()
        {
            _timer = new Timer(_ => _loop.Post(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
