using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.AutoGen.Objects;
using AlveMex.Net.Connectivity;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// Talks to a Caséta / RA2 Select bridge with its JSON line protocol over TLS (port 8081),
    /// authenticated by the client certificate the bridge signed at pairing. Pairing runs on port
    /// 8083: a key pair and signing request are made here, and the bridge signs the request once
    /// its button is pressed. Certificate keeps the signed certificate, the private key and the
    /// bridge's root certificate, all as PEM.
    /// </summary>
    internal class CasetaClient : BaseDeviceSource
    {
        const int Port = 8081;
        const int PairingPort = 8083;

        readonly ConcurrentDictionary<string, TaskCompletionSource<JObject>> _pending = new ConcurrentDictionary<string, TaskCompletionSource<JObject>>();
        readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1, 1);
        TcpClient _tcp;
        SslStream _stream;
        CancellationTokenSource _readCancellation;
        RSA _pairingKey;
        string _pairingRequest;
        int _tag;

        public new AlveMex.Data.CasetaClient Data => base.Data as AlveMex.Data.CasetaClient;

        public CasetaClient(AlveMex.Data.CasetaClient data) : base(data, new CasetaVariableGenerator())
        {
        }

        protected override bool CanConnect => NetworkInformation.IsNetworkAvailable;

        public override bool CanMerge(BaseDeviceSource source)
        {
            var other = ((CasetaClient)source).Data;
            return !string.IsNullOrEmpty(Data.Mac) ? Data.Mac == other.Mac : Data.Host == other.Host;
        }

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new CasetaVariable(data as AlveMex.Data.CasetaVariable);
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            if (string.IsNullOrEmpty(Data.Certificate))
                throw new Exception("The bridge is not paired.");

            try
            {
                await Open(Port, LoadCertificate(), cancellationToken);
            }
            catch (Exception) when (!cancellationToken.IsCancellationRequested)
            {
                // The bridge may have a new address: it is looked up by mDNS and tried once more.
                if (!await CasetaSourceDiscoveryService.ResolveAndUpdate(Data, cancellationToken))
                    throw;
                deviceService.OnDeviceSettingsChanged(EventArgs.Empty);
                await Open(Port, LoadCertificate(), cancellationToken);
            }

            await Send("SubscribeRequest", "/zone/status", null, cancellationToken);
        }

        protected override Task Disconnect(CancellationToken cancellationToken)
        {
            Close();
            return Task.FromResult(0);
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            await Task.Delay(30000, cancellationToken);
            // Also tells whether the connection is still alive.
            await Send("ReadRequest", "/zone/status", null, cancellationToken);
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var casetaVariable = (CasetaVariable)variable;
            var command = new JObject();

            if (casetaVariable.Command == "GoToFanSpeed")
            {
                command["CommandType"] = "GoToFanSpeed";
                command["FanSpeedParameters"] = new JObject { ["FanSpeed"] = value };
            }
            else if (casetaVariable.Command == "GoToLevel" || (string.IsNullOrEmpty(casetaVariable.Command) && int.TryParse(value, out _)))
            {
                command["CommandType"] = "GoToLevel";
                command["Parameter"] = new JArray(new JObject { ["Type"] = "Level", ["Value"] = int.Parse(value) });
            }
            else if (string.IsNullOrEmpty(casetaVariable.Command))
            {
                // Shades: Raise, Lower or Stop.
                command["CommandType"] = value;
            }
            else
            {
                command["CommandType"] = casetaVariable.Command;
            }

            await Send("CreateRequest", $"/{casetaVariable.Category}/{casetaVariable.Identifier}/commandprocessor", new JObject { ["Command"] = command }, cancellationToken);
        }

        /// <summary>
        /// Makes a key pair and a signing request and opens the pairing connection; EndPairing
        /// sends the request once the user has pressed the bridge's button.
        /// </summary>
        internal async Task BeginPairing(CancellationToken cancellationToken)
        {
            _pairingKey = RSA.Create(2048);
            var request = new CertificateRequest("CN=AlveMex", _pairingKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            _pairingRequest = PemEncoding.WriteString("CERTIFICATE REQUEST", request.CreateSigningRequest());

            await Open(PairingPort, null, cancellationToken);
        }

        /// <summary>
        /// Sends the signing request and waits up to timeout milliseconds for the signed
        /// certificate, which the bridge gives only after its button was pressed.
        /// </summary>
        internal async Task EndPairing(int timeout, CancellationToken cancellationToken)
        {
            var message = new JObject
            {
                ["Header"] = new JObject { ["RequestType"] = "Execute", ["Url"] = "/pair", ["ClientTag"] = "get-cert" },
                ["Body"] = new JObject
                {
                    ["CommandType"] = "CSR",
                    ["Parameters"] = new JObject
                    {
                        ["CSR"] = _pairingRequest,
                        ["DisplayName"] = "AlveMex",
                        ["DeviceUID"] = "000000000000",
                        ["Role"] = "Admin"
                    }
                }
            };

            JObject response = await Exchange("get-cert", message, TimeSpan.FromMilliseconds(timeout), cancellationToken);
            JToken signing = response["Body"]?["SigningResult"];
            string certificate = (string)signing?["Certificate"];
            if (string.IsNullOrEmpty(certificate))
                throw new Exception("The bridge did not sign the certificate. Was its button pressed?");

            Data.Certificate = certificate.Trim() + "\n" + PemEncoding.WriteString("RSA PRIVATE KEY", _pairingKey.ExportRSAPrivateKey()) + "\n" + ((string)signing["RootCertificate"] ?? string.Empty).Trim();
        }

        X509Certificate2 LoadCertificate()
        {
            return X509Certificate2.CreateFromPem(Data.Certificate, Data.Certificate);
        }

        async Task Open(int port, X509Certificate2 certificate, CancellationToken cancellationToken)
        {
            Close();

            _tcp = new TcpClient();
            await _tcp.ConnectAsync(Data.Host, port, cancellationToken);
            // The bridge presents a certificate of its own authority, so it is not checked
            // against the system store.
            _stream = new SslStream(_tcp.GetStream(), false, (sender, cert, chain, errors) => true);
            var clientCertificates = certificate != null ? new X509CertificateCollection { certificate } : new X509CertificateCollection();
            await _stream.AuthenticateAsClientAsync(new SslClientAuthenticationOptions
            {
                TargetHost = Data.Host,
                ClientCertificates = clientCertificates,
                EnabledSslProtocols = SslProtocols.Tls12
            }, cancellationToken);

            _readCancellation = new CancellationTokenSource();
            _ = ReadLoop(_stream, _readCancellation.Token);
        }

        void Close()
        {
            _readCancellation?.Cancel();
            _readCancellation = null;
            _stream?.Dispose();
            _stream = null;
            _tcp?.Dispose();
            _tcp = null;
            foreach (var pending in _pending.Values)
                pending.TrySetCanceled();
            _pending.Clear();
        }

        Task<JObject> Send(string communiqueType, string url, JObject body, CancellationToken cancellationToken)
        {
            string tag = "t" + Interlocked.Increment(ref _tag);
            var message = new JObject
            {
                ["CommuniqueType"] = communiqueType,
                ["Header"] = new JObject { ["Url"] = url, ["ClientTag"] = tag }
            };
            if (body != null)
                message["Body"] = body;
            return Exchange(tag, message, TimeSpan.FromSeconds(10), cancellationToken);
        }

        async Task<JObject> Exchange(string tag, JObject message, TimeSpan timeout, CancellationToken cancellationToken)
        {
            if (_stream == null)
                throw new Exception("Not connected to the bridge.");

            var completion = new TaskCompletionSource<JObject>(TaskCreationOptions.RunContinuationsAsynchronously);
            _pending[tag] = completion;
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(message.ToString(Newtonsoft.Json.Formatting.None) + "\r\n");
                await _writeLock.WaitAsync(cancellationToken);
                try
                {
                    await _stream.WriteAsync(bytes, 0, bytes.Length, cancellationToken);
                }
                finally
                {
                    _writeLock.Release();
                }

                using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                {
                    timeoutSource.CancelAfter(timeout);
                    using (timeoutSource.Token.Register(() => completion.TrySetCanceled()))
                    {
                        JObject response = await completion.Task;
                        string status = (string)response["Header"]?["StatusCode"];
                        if (status != null && !status.StartsWith("2"))
                            throw new Exception("The bridge answered " + status);
                        return response;
                    }
                }
            }
            finally
            {
                _pending.TryRemove(tag, out _);
            }
        }

        async Task ReadLoop(Stream stream, CancellationToken cancellationToken)
        {
            try
            {
                using (var reader = new StreamReader(stream, Encoding.UTF8, false, 4096, true))
                {
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        string line = await reader.ReadLineAsync();
                        if (line == null)
                            break;
                        if (string.IsNullOrWhiteSpace(line))
                            continue;

                        JObject message = JObject.Parse(line);
                        UpdateZoneStatus(message["Body"]?["ZoneStatus"]);
                        foreach (JToken status in (message["Body"]?["ZoneStatuses"] as JArray) ?? new JArray())
                            UpdateZoneStatus(status);

                        string tag = (string)message["Header"]?["ClientTag"];
                        if (tag != null && _pending.TryGetValue(tag, out var completion))
                            completion.TrySetResult(message);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                foreach (var pending in _pending.Values)
                    pending.TrySetException(new Exception("The bridge closed the connection."));
            }
        }

        /// <summary>
        /// A zone status names its zone ("/zone/3") and carries Level and, for fans, FanSpeed.
        /// </summary>
        void UpdateZoneStatus(JToken status)
        {
            string href = (string)status?["Zone"]?["href"];
            if (href == null || !int.TryParse(href.Split('/').Last(), out int zone))
                return;

            foreach (var variable in Variables.OfType<CasetaVariable>().Where(x => x.Category == "zone" && x.Identifier == zone))
            {
                JToken value = variable.Parameter != null ? status[variable.Parameter] : null;
                if (value != null)
                    variable.SetVariable((string)value);
            }
        }

        /// <summary>
        /// One device per zone of the bridge (dimmers, switches, fans, shades) and one per
        /// programmed scene button.
        /// </summary>
        internal override async Task<IEnumerable<AlveMex.Data.Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var client = (CasetaClient)source;
            var result = new List<AlveMex.Data.Device>();

            JObject devices = await client.Send("ReadRequest", "/device", null, cancellationToken);
            foreach (JToken device in (devices["Body"]?["Devices"] as JArray) ?? new JArray())
            {
                string zoneHref = (string)device["LocalZones"]?.FirstOrDefault()?["href"];
                if (zoneHref == null)
                    continue;

                string type = (string)device["DeviceType"] ?? string.Empty;
                var builder = new DeviceBuilder(zoneHref.Split('/').Last())
                {
                    Name = (string)device["Name"]
                };
                if (type.Contains("Fan"))
                    builder.IsFanSpeed = true;
                else if (type.Contains("Shade") || type.Contains("Blind"))
                    builder.IsWindowShade = true;
                else
                {
                    builder.IsSwitch = true;
                    builder.IsSwitchLevel = type.Contains("Dimmer");
                }
                result.Add(builder.Build());
            }

            JObject buttons = await client.Send("ReadRequest", "/virtualbutton", null, cancellationToken);
            foreach (JToken button in (buttons["Body"]?["VirtualButtons"] as JArray) ?? new JArray())
            {
                if ((bool?)button["IsProgrammed"] != true)
                    continue;
                var builder = new DeviceBuilder(((string)button["href"]).Split('/').Last())
                {
                    Name = (string)button["Name"],
                    IsScene = true
                };
                result.Add(builder.Build());
            }

            return result;
        }

        public override void Dispose()
        {
            Close();
            base.Dispose();
        }
    }
}
