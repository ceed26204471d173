using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// A variable of the generic TCP source: Command is sent when it is set, StatusPath picks its
    /// value out of received lines.
    /// </summary>
    internal class TcpVariable : BaseDeviceVariable
    {
        public new AlveMex.Data.TcpVariable Data => base.Data as AlveMex.Data.TcpVariable;
        public string Command => Data.Command;
        public string StatusPath => Data.StatusPath;

        public TcpVariable(AlveMex.Data.TcpVariable data) : base(data)
        {
        }

        public override bool providesStatus() => !string.IsNullOrEmpty(StatusPath);
    }

    /// <summary>
    /// The generic TCP source (data TcpClient): a line protocol on HostName:Port. A variable's
    /// command (with the value and "$AlveMex.X.Value" references put in) is sent with EndOfLine
    /// appended; every received line (split at StatusEndOfLine) is offered to the variables, whose
    /// StatusPath is read as JSON path, XPath or regular expression (StatusExpressionType), and
    /// to the MessageReceived script. With a RefreshRate the status requests are sent every
    /// RefreshRate milliseconds. "\r", "\n" and "\t" in the line ends are escapes.
    /// </summary>
    internal class TcpClientBase : BaseDeviceSource
    {
        readonly StreamSocket _socket = new StreamSocket();
        readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1, 1);
        CancellationTokenSource _readCancellation;

        public new AlveMex.Data.TcpClient Data => base.Data as AlveMex.Data.TcpClient;

        Encoding TextEncoding => Encoding.GetEncoding(string.IsNullOrEmpty(Data.Encoding) ? "utf-8" : Data.Encoding);

        public TcpClientBase(AlveMex.Data.TcpClient data) : base(data, new DefaultVariableGenerator())
        {
        }

        protected override bool CanConnect => NetworkInformation.IsAccessible(Data.HostName);

        public override bool CanMerge(BaseDeviceSource source)
        {
            var other = ((TcpClientBase)source).Data;
            return Data.HostName == other.HostName && Data.Port == other.Port;
        }

        public override bool CanSyncDeviceObjects => false;

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new TcpVariable(data as AlveMex.Data.TcpVariable);
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            await _socket.Connect(Data.HostName, Data.Port, cancellationToken);
        }

        protected override async Task PrepareWorker(CancellationToken cancellationToken)
        {
            await base.PrepareWorker(cancellationToken);
            _readCancellation = new CancellationTokenSource();
            _ = ReadLoop(_readCancellation.Token);
        }

        protected override Task Disconnect(CancellationToken cancellationToken)
        {
            _readCancellation?.Cancel();
            _readCancellation = null;
            _socket.Close();
            return Task.FromResult(0);
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            if (!_socket.IsConnected)
                throw new Exception("The connection to " + Data.HostName + " was closed.");

            if (Data.RefreshRate > 0)
            {
                foreach (var request in Data.StatusRequests ?? Enumerable.Empty<TcpStatusRequest>())
                {
                    if (!string.IsNullOrEmpty(request.Command))
                        await Send(request.Command.ReplaceAlveMexFlags(), cancellationToken);
                }
                await Task.Delay(Data.RefreshRate, cancellationToken);
            }
            else
            {
                await Task.Delay(1000, cancellationToken);
            }
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var tcpVariable = (TcpVariable)variable;
            await Send(tcpVariable.Command.ReplaceAlveMexFlags(tcpVariable.Name, value), cancellationToken);
            // A variable that reads nothing back keeps what was sent.
            if (string.IsNullOrEmpty(tcpVariable.StatusPath))
                tcpVariable.SetVariable(value);
        }

        async Task Send(string command, CancellationToken cancellationToken)
        {
            byte[] bytes = TextEncoding.GetBytes(command + Unescape(Data.EndOfLine));
            await _writeLock.WaitAsync(cancellationToken);
            try
            {
                await _socket.OutputStream.WriteAsync(bytes, 0, bytes.Length, cancellationToken);
            }
            finally
            {
                _writeLock.Release();
            }
        }

        async Task ReadLoop(CancellationToken cancellationToken)
        {
            var buffer = new byte[4096];
            var decoder = TextEncoding.GetDecoder();
            var chars = new char[TextEncoding.GetMaxCharCount(buffer.Length)];
            var text = new StringBuilder();
            string separator = Unescape(Data.StatusEndOfLine);
            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    int read = await _socket.InputStream.ReadAsync(buffer, 0, buffer.Length, cancellationToken);
                    if (read == 0)
                        break;
                    text.Append(chars, 0, decoder.GetChars(buffer, 0, read, chars, 0));

                    string received = text.ToString();
                    int index;
                    while (!string.IsNullOrEmpty(separator) && (index = received.IndexOf(separator, StringComparison.Ordinal)) >= 0)
                    {
                        OnMessage(received.Substring(0, index));
                        received = received.Substring(index + separator.Length);
                    }
                    text.Clear().Append(received);
                }
            }
            catch
            {
            }
            finally
            {
                // DoWork sees the closed socket and the source reconnects.
                _socket.Close();
            }
        }

        void OnMessage(string message)
        {
            if (string.IsNullOrEmpty(message))
                return;

            foreach (var variable in Variables.OfType<TcpVariable>().Where(x => !string.IsNullOrEmpty(x.StatusPath)))
            {
                string value = Extract(message, variable.StatusPath);
                if (value != null)
                    variable.SetVariable(value);
            }

            if (!string.IsNullOrEmpty(Data.MessageReceived))
                deviceService.StartScript(Data.MessageReceived, new System.Collections.Generic.Dictionary<string, object> { { "message", message } });
        }

        /// <summary>
        /// A line that the path does not match leaves the variable as it is (null); without an
        /// expression type the whole line is the value.
        /// </summary>
        string Extract(string message, string path)
        {
            try
            {
                switch (Data.StatusExpressionType)
                {
                    case TcpStatusPathType.Json:
                        return message.ToJContainer()?.EvaluateJsonPath(path);
                    case TcpStatusPathType.Xml:
                        return XPathFactory.Create(message).SelectValue(path);
                    case TcpStatusPathType.Regex:
                        Match match = Regex.Match(message, path);
                        return match.Success ? (match.Groups.Count > 1 ? match.Groups[1].Value : match.Value) : null;
                    default:
                        return message;
                }
            }
            catch
            {
                return null;
            }
        }

        static string Unescape(string value)
        {
            return (value ?? string.Empty).Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t");
        }
    }
}
