using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace AlveMex.Tests
{
    /// <summary>
    /// The business edition's FTP sign-in against Debian's FTP server (python3-pyftpdlib,
    /// TLS through python3-openssl) on 127.0.0.1.
    /// </summary>
    public class FtpSignInTests
    {
        // The user "alice" (password "secret") in the folder of argv[1], TLS required with the certificate and key of argv[2], on a free port it prints.
        private const string Server = @"
import sys
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import TLS_FTPHandler
from pyftpdlib.servers import FTPServer
TLS_FTPHandler.authorizer = DummyAuthorizer()
TLS_FTPHandler.authorizer.add_user('alice', 'secret', sys.argv[1])
TLS_FTPHandler.certfile = sys.argv[2]
TLS_FTPHandler.tls_control_required = TLS_FTPHandler.tls_data_required = True
server = FTPServer(('127.0.0.1', 0), TLS_FTPHandler)
print(server.address[1], flush=True)
server.serve_forever()
";

        [Fact]
        public async Task SigningInOnTheBusinessLoginPageDownloadsTheUsersProjectAndShowsIt()
        {
            await using var run = AppRun.CreateProject();
            var home = Directory.CreateTempSubdirectory("alvemex-ftp").FullName;
            // The server holds the project; the phone has none yet, so the start shows the login page.
            ZipFile.CreateFromDirectory(run.ProjectPath, Path.Combine(home, "Home.hrp"));
            Directory.Delete(Path.Combine(run.ProjectPath, "Pages"), true);

            using var key = ECDsa.Create();
            using var certificate = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256).CreateSelfSigned(DateTimeOffset.Now.AddMinutes(-1), DateTimeOffset.Now.AddHours(1));
            var pem = Path.Combine(home, "server.pem");
            File.WriteAllText(pem, certificate.ExportCertificatePem() + "\n" + key.ExportPkcs8PrivateKeyPem());

            var start = new ProcessStartInfo("/usr/bin/python3") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var argument in new[] { "-c", Server, home, pem })
                start.ArgumentList.Add(argument);
            using var server = Process.Start(start);
            var log = new StringBuilder();
            server.ErrorDataReceived += (sender, e) => { lock (log) log.AppendLine(e.Data); };
            server.BeginErrorReadLine();
            // FtpWebRequest checks the server's certificate through this callback: here it accepts that one certificate.
            ServicePointManager.ServerCertificateValidationCallback = (sender, served, chain, errors) => errors == SslPolicyErrors.None || served?.GetCertHashString() == certificate.Thumbprint;
            try
            {
                int port = int.Parse(await server.StandardOutput.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(10)));
                AlveMex.Settings.AppSettings.BusinessEdition = true;
                AlveMex.Settings.AppSettings.FtpServer = $"ftp://127.0.0.1:{port}/";

                await run.StartAsync(new StringReader("set User alice\nset Password secret\ntap Log in\n"));

                Assert.True(await AppRun.Until(() => AppTests.OnLoop(run, () => AlveMex.App.App.Current.MainPage.Detail.CurrentPage?.Title) == "Home", 15000), run.Screen + log);
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = null;
                if (run.Manager != null)
                    await run.Manager.ResetUser();
                AlveMex.Settings.AppSettings.FtpServer = null;
                server.Kill();
                server.WaitForExit();
                Directory.Delete(home, true);
            }
        }
    }
}
