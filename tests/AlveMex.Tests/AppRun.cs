using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;
using AlveMex.App;
using AlveMex.Communication;
using AlveMex.Data;
using AlveMex.HeadlessHost;
using Xunit;

// The app keeps its state in statics (App.Current, DeviceService.Current, Devices.Current): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlveMex.Tests
{
    /// <summary>
    /// The app started on a project folder the way the host starts it: the host's platform
    /// services and manager, new App(manager), the manager loads the project (sources created and
    /// started by the comm service), then start.
    /// </summary>
    internal sealed class AppRun : IAsyncDisposable
    {
        private static readonly Lazy<MainLoop> s_loop = new Lazy<MainLoop>(PlatformServices.Init);
        private readonly StringWriter _screenOutput = new StringWriter();

        public string ProjectPath { get; }

        public AppManagerBase Manager { get; private set; }

        public DeviceService CommService => AlveMex.App.App.CommService;

        /// <summary>
        /// What the host's screen printed (toasts, alerts).
        /// </summary>
        public string Screen => _screenOutput.ToString();

        private AppRun(string projectPath)
        {
            ProjectPath = projectPath;
        }

        /// <summary>
        /// Writes the project (a start page, a home page, the sources; scripts are written by the
        /// caller into <see cref="ScriptsPath"/>) into a new temporary folder.
        /// </summary>
        public static AppRun CreateProject(params AlveMex.Data.BaseDeviceSource[] sources)
        {
            var run = new AppRun(Directory.CreateTempSubdirectory("alvemex-run").FullName);
            var pages = Path.Combine(run.ProjectPath, "Pages");
            Directory.CreateDirectory(pages);
            Directory.CreateDirectory(run.ScriptsPath);

            var ns = new XmlSerializerNamespaces();
            ns.Add("", Namespaces.MicrosoftPresentation);
            ns.Add("x", Namespaces.MicrosoftXaml);
            ns.Add("hr", Namespaces.AlveMexXaml);
            Write(Path.Combine(pages, AlveMex.Data.Constants.StartPage), new AlveMex.Data.NavigationPage
            {
                Title = "AlveMex",
                IdleTimeout = 1,
                MenuItems = new ObservableCollection<NavigationItem> { new NavigationItem { Title = "Home", Page = "Home.xaml" } },
            }, ns);
            Write(Path.Combine(pages, "Home.xaml"), new AlveMexContentPage
            {
                Title = "Home",
                Content = new StackPanel { Items = new List<BaseControl1> { new AlveMex.Data.Label { Text = "Home" } } },
            }, ns);
            Write(Path.Combine(run.ProjectPath, Devices.FileName), new Devices
            {
                Version = "1.0",
                Sources = new ObservableCollection<AlveMex.Data.BaseDeviceSource>(sources),
            }, null);
            return run;
        }

        public string ScriptsPath => Path.Combine(ProjectPath, "Scripts");

        private static void Write<T>(string file, T value, XmlSerializerNamespaces ns)
        {
            using (var stream = File.Create(file))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, value, ns);
            }
        }

        /// <summary>
        /// As the host's Program: on the main loop the manager and the app are created, the
        /// project is opened and start is sent; returns once the project is loaded.
        /// </summary>
        public async Task StartAsync(TextReader input = null)
        {
            var loop = s_loop.Value;
            var screen = new ConsoleScreen(loop, input ?? TextReader.Null, _screenOutput);
            // As the host: searches (SSDP M-SEARCH, ONVIF probe) go to this machine, not to the multicast group.
            AlveMex.Settings.AppSettings.SsdpAddress = "127.0.0.1";
            Xamarin.Essentials.Preferences.Set("MdnsAddress", "127.0.0.1");
            Task opened = null;
            loop.Invoke(() =>
            {
                // The host's manager is internal to the host; it is created by its type name.
                Manager = new HeadlessAppManager(screen, ProjectPath);
                var app = new AlveMex.App.App(Manager, false);
                Manager.Loaded = true;
                opened = Manager.LoadCurrentProject();
                app.SendStart();
            });
            await opened.WaitAsync(TimeSpan.FromSeconds(10));
            // The lines given are typed on the host's screen (commands, and the answers to its
            // dialogs) until they run out.
            if (input != null)
                await Task.Run(() => screen.Run(opened));
        }

        public void OnMainLoop(Action action)
        {
            s_loop.Value.Invoke(action);
        }

        /// <summary>
        /// The text of a file the app writes, read between its writes (a read while the app holds it open is tried again).
        /// </summary>
        public static string ReadFile(string path)
        {
            for (int tries = 1; ; tries++)
            {
                try { return File.ReadAllText(path); }
                catch (IOException) when (tries < 100) { System.Threading.Thread.Sleep(20); }
            }
        }

        /// <summary>
        /// Waits until the condition holds, at most the limit; returns whether it held.
        /// </summary>
        public static async Task<bool> Until(Func<bool> condition, int milliseconds = 3000)
        {
            var waited = Stopwatch.StartNew();
            while (!condition())
            {
                if (waited.ElapsedMilliseconds > milliseconds)
                    return false;
                await Task.Delay(20);
            }
            return true;
        }

        public async ValueTask DisposeAsync()
        {
            // The idle timer of this app must not fire into the next test's app.
            OnMainLoop(() => AlveMex.App.App.Current?.IdleTimerChange(0));
            var service = AlveMex.App.App.CommService;
            if (service != null)
            {
                service.Shutdown();
                await service.StopDevicesAsync(false);
            }
            try
            {
                Directory.Delete(ProjectPath, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
