// Stand-in for the phone's start (its activity): runs AlveMex on a project folder or .hrp file with a text screen.
using System;
using System.IO;
using System.Threading.Tasks;

namespace AlveMex.HeadlessHost
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: HeadlessHost <project folder, .hrp file or alvemex:// link>");
                return 2;
            }
            // As on the phone, a link opens a page of the project in the app's own project folder.
            var link = args[0].StartsWith("alvemex:", StringComparison.OrdinalIgnoreCase) && Uri.TryCreate(args[0], UriKind.Absolute, out Uri uri) ? uri : null;
            var path = link == null ? Path.GetFullPath(args[0]) : null;
            // A project file is extracted into the app's own project folder, as on the phone.
            var isArchive = path != null && File.Exists(path);
            var projectPath = path == null || isArchive ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "AlveMex.HeadlessHost", "Project") : path;

            // Searches (SSDP M-SEARCH, ONVIF probe) go to this machine unless the preferences name another address.
            if (Xamarin.Essentials.Preferences.Get("SsdpAddress", (string)null) == null)
                AlveMex.Settings.AppSettings.SsdpAddress = "127.0.0.1";
            // So do wake-on-LAN packets.
            if (Xamarin.Essentials.Preferences.Get("WakeOnLanAddress", (string)null) == null)
                AlveMex.Settings.AppSettings.WakeOnLanAddress = "127.0.0.1";
            // So do mDNS queries (the preference the Zeroconf stand-in reads).
            if (Xamarin.Essentials.Preferences.Get("MdnsAddress", (string)null) == null)
                Xamarin.Essentials.Preferences.Set("MdnsAddress", "127.0.0.1");
            var loop = PlatformServices.Init();
            var screen = new ConsoleScreen(loop, Console.In, Console.Out);
            Task opened = Task.CompletedTask;
            loop.Invoke(() =>
            {
                var manager = new HeadlessAppManager(screen, projectPath);
                var app = new AlveMex.App.App(manager, false);
                screen.UserInteraction += manager.OnUserInteraction;
                // The project is opened here, so the shell's first Appearing does not open it again
                // (a link marks it loaded itself).
                manager.Loaded = link == null;
                opened = OpenProject(manager, screen, isArchive ? path : null, link);
                app.SendStart();
            });
            // Threads the app started (device connections) do not keep the process alive.
            Environment.Exit(screen.Run(opened));
            return 0;
        }

        /// <summary>
        /// As AndroidAppManager.HandleIntent: a link goes to the app's link handler, a project file
        /// is loaded from its stream, else the project in the project folder.
        /// </summary>
        static async Task OpenProject(HeadlessAppManager manager, ConsoleScreen screen, string archive, Uri link)
        {
            try
            {
                if (link != null)
                    await manager.HandleUriActivatedEvent(link);
                else if (archive != null)
                    await manager.LoadProject(() => Task.FromResult<Stream>(File.OpenRead(archive)), true);
                else
                    await manager.LoadCurrentProject();
            }
            catch (Exception ex)
            {
                screen.WriteLine("Could not open the project: " + ex.Message);
            }
        }
    }
}
