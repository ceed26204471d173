using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace AlveMex.Tests
{
    /// <summary>
    /// The README's cloud run: `stubs/Devices cloud <port> <user> <password>` and the host (`stubs/HeadlessHost`) on a
    /// project folder, each its own process, the host pointed at the cloud stand-in by its environment alone
    /// (HTTPS_PROXY, HTTP_PROXY, NO_PROXY, SSL_CERT_FILE) as the README writes it; lines are typed on the host's screen.
    /// </summary>
    internal sealed class CloudRun : IAsyncDisposable
    {
        private readonly StringBuilder _hostOutput = new StringBuilder(), _cloudOutput = new StringBuilder();
        private readonly StringBuilder _deviceOutput = new StringBuilder();
        private Process _cloud, _host, _device;
        private string _appData, _hostArguments;
        private Action<ProcessStartInfo> _hostEnvironment;

        public string HostOutput { get { lock (_hostOutput) return _hostOutput.ToString(); } }

        public string CloudOutput { get { lock (_cloudOutput) return _cloudOutput.ToString(); } }

        public string DeviceOutput { get { lock (_deviceOutput) return _deviceOutput.ToString(); } }

        /// <param name="device">The arguments of a stubs/Devices mode that runs beside (its own process; its first line printed
        /// before the host starts).</param>
        /// <param name="preferences">The host's preferences.json (e.g. the SSDP port of that device).</param>
        public static async Task<CloudRun> StartAsync(string projectPath, string user = "alvemex@example.com", string password = "secret", string device = null, string preferences = null)
        {
            var run = new CloudRun();
            if (device != null)
            {
                run._device = Start("AlveMex.Devices.dll", device, run._deviceOutput, null);
                Assert(await AppRun.Until(() => { lock (run._deviceOutput) return run._deviceOutput.Length > 0; }), "the device did not start");
            }
            int port = LanSourcesTests.FreePort();
            run._cloud = Start("AlveMex.Devices.dll", $"cloud {port} {user} {password}", run._cloudOutput, null);
            Assert(await run.CloudSays("ca certificate: "), "the cloud stand-in did not start: " + run.CloudOutput);
            string output = run.CloudOutput;
            int at = output.IndexOf("ca certificate: ") + "ca certificate: ".Length;
            string caFile = output.Substring(at, output.IndexOf('\n', at) - at).Trim();
            run._appData = Directory.CreateTempSubdirectory("alvemex-appdata").FullName;
            if (preferences != null)
                File.WriteAllText(Path.Combine(run._appData, "preferences.json"), preferences);
            run._hostArguments = "\"" + projectPath + "\"";
            run._hostEnvironment = psi =>
            {
                psi.Environment["HTTPS_PROXY"] = psi.Environment["HTTP_PROXY"] = $"http://127.0.0.1:{port}";
                psi.Environment["NO_PROXY"] = "127.0.0.1,localhost";
                psi.Environment["SSL_CERT_FILE"] = caFile;
                psi.Environment["ESSENTIALS_APPDATA"] = run._appData;
            };
            run._host = Start("HeadlessHost.dll", run._hostArguments, run._hostOutput, run._hostEnvironment);
            return run;
        }

        /// <summary>Types `quit` and starts the host again on the same project, app-data folder and environment (the next start).</summary>
        public async Task RestartHostAsync()
        {
            Type("quit");
            await _host.WaitForExitAsync();
            _host = Start("HeadlessHost.dll", _hostArguments, _hostOutput, _hostEnvironment);
        }

        private static void Assert(bool condition, string message)
        {
            if (!condition)
                throw new Xunit.Sdk.XunitException(message);
        }

        private static Process Start(string dll, string arguments, StringBuilder output, Action<ProcessStartInfo> environment)
        {
            var psi = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, dll)}\" {arguments}")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            environment?.Invoke(psi);
            var process = new Process { StartInfo = psi };
            DataReceivedEventHandler append = (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
            process.OutputDataReceived += append;
            process.ErrorDataReceived += append;
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>Types the lines on the host's screen.</summary>
        public void Type(params string[] lines)
        {
            foreach (var line in lines)
                _host.StandardInput.WriteLine(line);
            _host.StandardInput.Flush();
        }

        /// <summary>Waits until the host printed the text at or after the place <paramref name="from"/> (a <see cref="Mark"/>).</summary>
        public Task<bool> HostSays(string text, int milliseconds = 15000, int from = 0) => AppRun.Until(() => HostOutput.IndexOf(text, from, StringComparison.Ordinal) >= 0, milliseconds);

        /// <summary>Waits until the project's Devices.xml holds the text (it is read between the app's writes).</summary>
        public static Task<bool> Saved(string projectPath, string text) => AppRun.Until(() => AppRun.ReadFile(Path.Combine(projectPath, "Devices.xml")).Contains(text), 10000);

        public Task<bool> CloudSays(string text, int milliseconds = 15000) => AppRun.Until(() => CloudOutput.Contains(text), milliseconds);

        /// <summary>Where the host's output is now, for a later <see cref="HostSays"/> of what comes after it.</summary>
        public int Mark => HostOutput.Length;

        /// <summary>Types `show` and waits until the shown page has the text (the page refreshes as values arrive).</summary>
        public async Task<bool> ShowsAsync(string text, int milliseconds = 15000)
        {
            var waited = Stopwatch.StartNew();
            while (waited.ElapsedMilliseconds < milliseconds)
            {
                int mark = Mark;
                Type("show");
                if (await HostSays(text, 1000, mark))
                    return true;
            }
            return false;
        }

        public async ValueTask DisposeAsync()
        {
            foreach (var process in new[] { _host, _cloud, _device })
            {
                try
                {
                    if (process != null && !process.HasExited)
                        process.Kill(true);
                    await (process?.WaitForExitAsync() ?? Task.CompletedTask);
                }
                catch (InvalidOperationException)
                {
                }
            }
            try
            {
                Directory.Delete(_appData, true);
            }
            catch (Exception ex) when (ex is IOException || ex is ArgumentNullException)
            {
            }
        }
    }
}
