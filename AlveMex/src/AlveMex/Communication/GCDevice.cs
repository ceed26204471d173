/*
 * Drives a networked device over a single StreamSocket using text commands that end in a carriage
 * return. Connect opens the socket, and PrepareWorker then starts a background read loop. That
 * loop splits incoming text into messages, pushes "state"/"setstate" values into the matching
 * non-IR variables, and completes requests waiting in _commandResponses. DoWork polls each non-IR
 * connector with getstate, and SetVariableFromView sends sendir or setstate. Requests that expect
 * a reply register a TaskCompletionSource under the expected reply text before sending. Once the
 * read loop stops, _readingData is cleared and EnsureConnected makes further work throw.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;
using static AlveMex.Net.Connectivity.NetworkInformation;

namespace AlveMex.Communication
{
    internal class GCDevice : BaseDeviceSource
    {
        /// <summary>
        /// Incoming messages may end in \r or \r\n; the read loop also trims each message before
        /// matching.
        /// </summary>
        private static readonly string[] MessageSeparator = new string[] { "\r", "\r\n" };
        /// <summary>
        /// Pending replies, keyed by the expected reply prefix (or, for IR, the exact reply). The
        /// read loop removes and completes entries, and a timed-out request removes its own entry.
        /// A concurrent map is used because the read loop runs alongside the senders.
        /// </summary>
        private readonly ConcurrentDictionary<string, TaskCompletionSource<string>> _commandResponses = new ConcurrentDictionary<string, TaskCompletionSource<string>>();
        /// <summary>
        /// Counter sent as the sendir ID and echoed back in completeir, reset to 0 on each connect.
        /// As a byte it wraps from 255 back to 0.
        /// </summary>
        private byte _irID;
        /// <summary>
        /// True only while the read loop runs. It is cleared by Disconnect, by an IR timeout and
        /// when the loop exits, and EnsureConnected checks it.
        /// </summary>
        private bool _readingData;
        private StreamSocket _socket;
                        
        public string HostName { get { return Data.HostName; } }
        private int Port { get { return Data.Port; } }

        protected override bool CanConnect { get { return IsAccessible(HostName, false); } }
        public new Data.GCDevice Data { get { return base.Data as Data.GCDevice; } }

        public override int DelayBetweenConsecutiveWrites => 0;

        public GCDevice(Data.GCDevice data) : base(data, new GCVariableGenerator())
        {
            _socket = new StreamSocket();
        }
               
        /// <summary>
        /// Two sources merge when they address the same host. The cast assumes the other source is
        /// also a GCDevice and throws otherwise.
        /// </summary>
        public override bool CanMerge(BaseDeviceSource source)
        {
            return HostName == ((GCDevice)source).HostName;
        }

        public override bool CanSyncDeviceObjects => false;

        public override bool CanAddDeviceObjects => true;
       
        /// <summary>
        /// The GlobalCache editor is used only for a device not yet in this source's list, and only
        /// when the data is a GlobalCacheClient; all other cases go to the base editor.
        /// </summary>
        public override Data.IEditor CreateDeviceEditor(Data.Device device)
        {
            if (!Data.Devices.Contains(device) && Data is Data.GlobalCacheClient)
            {
                return new GlobalCacheDeviceEditor(this, device);
            }
            else
            {
                return base.CreateDeviceEditor(device);
            }
        }

        internal override BaseDeviceVariable CreateVariable(Data.BaseDeviceVariable data)
        {
            return new Communication.GCVariable(data as Data.GCVariable);
        }
               
        /// <summary>
        /// Drops pending replies from any earlier connection before reconnecting, and resets the IR
        /// counter so the first sendir on this connection uses ID 1.
        /// </summary>
        protected override async Task Connect(CancellationToken cancellationToken)
        {
            _commandResponses.Clear();
            await _socket.Connect(HostName, Port, cancellationToken);
            _irID = 0;
        }

        /// <summary>
        /// Closing the socket synchronously is the whole job, so an already completed task is
        /// returned.
        /// </summary>
        protected override Task Disconnect(CancellationToken cancellationToken)
        {
            _socket.Close();
            _readingData = false;
            return Task.FromResult(0);
        }

        /// <summary>
        /// The flag is set before the loop starts so EnsureConnected passes from the first DoWork
        /// onward. StartReadThread is not awaited and keeps running until cancellation or a read
        /// error.
        /// </summary>
        protected override async Task PrepareWorker(CancellationToken cancellationToken)
        {
            await base.PrepareWorker(cancellationToken);
            _readingData = true;
            StartReadThread(cancellationToken);
        }

        /// <summary>
        /// One polling round. Each distinct non-IR connector address gets a getstate request, and
        /// each wait for its reply lasts up to 5 s; the reply itself is applied to variables by the
        /// read loop. For example, variables on 1:1, 1:1 and 1:2 produce two requests. The round
        /// then waits 3 s, or 10 s when there is nothing to poll.
        /// </summary>
        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            EnsureConnected();            
            var ports = Variables.Cast<GCVariable>().Where(x => x.ConnectorType != GCConnectorType.IR).Select(x => x.ConnectorAddress).Distinct().ToArray();
            if (ports.Length > 0)
            {
                foreach (var port in ports)
                {
                    await SendCommandAndReadResponse($"getstate,{port}\r", $"state,{port}", cancellationToken);
                }
                await Task.Delay(3000, cancellationToken);
            }
            else
            {
                await Task.Delay(10000, cancellationToken);
            }
        }        

        private void EnsureConnected()
        {
            if (!_socket.IsConnected || !_readingData)
            {
                throw new Exception("GC Disconnected");
            }
        }

        /// <summary>
        /// IR variables send a code and wait for completeir. Relay variables send setstate without
        /// waiting for a reply. Any other connector type is ignored.
        /// </summary>
        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {            
            EnsureConnected();
            var variable2 = (GCVariable)variable;
            switch (variable2.ConnectorType)
            {
                case GCConnectorType.IR:
                    // A code stored on the variable takes precedence over the value coming from
                    // the view.
                    string irCode = string.IsNullOrEmpty(variable2.IRCode) ? value : variable2.IRCode;
                    if (string.IsNullOrEmpty(irCode))
                    {
                        throw new Exception("Invalid command");
                    }
                    // Strips a full sendir line down to its code part. For
                    // "sendir,1:1,7,38000,1,1,..." the first cut drops the 11 characters
                    // "sendir,1:1,", leaving "7,38000,...". The second cut drops the ID up to the
                    // first comma, leaving "38000,1,1,...", and a fresh connector and ID are then
                    // put back in front.
                    if (irCode.StartsWith("sendir"))
                    {
                        irCode = irCode.Substring(11, irCode.Length - 11);
                        irCode = irCode.Substring(irCode.IndexOf(',') + 1);
                    }
                    _irID++;
                    try
                    {
                        await SendCommandAndReadResponse($"sendir,{variable2.ConnectorAddress},{_irID},{irCode}\r", $"completeir,{variable2.ConnectorAddress},{_irID}", cancellationToken);
                    }
                    catch (TimeoutException)
                    {
                        _readingData = false;
                        CancelCurrentTask();
                        throw;
                    }
                    break;
                case GCConnectorType.Relay:
                    await SendCommand($"setstate,{variable2.ConnectorAddress},{value}\r");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Asks the device for its module list and turns each line of the form
        /// "device,&lt;module&gt;,&lt;count&gt; &lt;type&gt;" into connectors addressed
        /// "&lt;module&gt;:&lt;port&gt;". For example, "device,2,3 RELAY" yields relays 2:1, 2:2
        /// and 2:3. Lines of any other shape, counts that do not parse and unknown types are
        /// skipped. This method reads straight from the input stream rather than through
        /// _commandResponses.
        /// </summary>
        internal async Task<GCConnector[]> GetConnectors(CancellationToken cancellationToken)
        {
            var connectors = new System.Collections.Generic.List<GCConnector>();
            await SendCommand("getdevices\r");
            var result = await _socket.InputStream.ReadUntilContains("endlistdevices", cancellationToken);
            string[] lines = result.Split('\r');
            foreach (var line in lines)
            {
                var parts = line.Split(',');
                if (parts[0] == "device" && parts.Length == 3)
                {
                    var moduleAddress = parts[1];
                    var deviceInfoParts = parts[2].Split(' ');
                    if (deviceInfoParts.Length == 2 && int.TryParse(deviceInfoParts[0], out var numberOfPorts))
                    {
                        var deviceType = deviceInfoParts[1];
                        switch (deviceType)
                        {
                            case "RELAY_SPST_3A":
                                for (var i = 1; i <= numberOfPorts; i++)
                                {
                                    var connectorID = $"{moduleAddress}:{i}";
                                    connectors.Add(new GCConnector(GCConnectorType.Relay, connectorID));
                                }
                                break;
                            case "SENSOR_DIGITAL":
                                for (var i = 1; i <= numberOfPorts; i++)
                                {
                                    var connectorID = $"{moduleAddress}:{i}";
                                    connectors.Add(new GCConnector(GCConnectorType.Sensor, connectorID));
                                }
                                break;
                            // These sensor types ignore the reported count and always give ports 1
                            // to 4.
                            case "SENSOR_NOTIFY":
                            case "SENSOR":
                                connectors.Add(new GCConnector(GCConnectorType.Sensor, $"{moduleAddress}:1"));
                                connectors.Add(new GCConnector(GCConnectorType.Sensor, $"{moduleAddress}:2"));
                                connectors.Add(new GCConnector(GCConnectorType.Sensor, $"{moduleAddress}:3"));
                                connectors.Add(new GCConnector(GCConnectorType.Sensor, $"{moduleAddress}:4"));
                                break;
                            case "IR_OUT":                            
                                for (var i = 1; i <= numberOfPorts; i++)
                                {
                                    var connectorID = $"{moduleAddress}:{i}";
                                    connectors.Add(new GCConnector(GCConnectorType.IR, connectorID));
                                }
                                break;
                            case "IR_BLASTER":
                                connectors.Add(new GCConnector(GCConnectorType.IR, $"{moduleAddress}:1"));
                                break;
                            case "IRTRIPORT":
                            case "IRTRIPORT_BLASTER":
                                connectors.Add(new GCConnector(GCConnectorType.IR, $"{moduleAddress}:1"));
                                connectors.Add(new GCConnector(GCConnectorType.IR, $"{moduleAddress}:2"));
                                connectors.Add(new GCConnector(GCConnectorType.IR, $"{moduleAddress}:3"));
                                break;
                            // This type gives fixed addresses whatever the module address: relays
                            // on 1:1 to 1:4 and sensors on 2:1 to 2:4.
                            case "RELAYSENSOR":
                                connectors.Add(new GCConnector(GCConnectorType.Relay, $"1:1"));
                                connectors.Add(new GCConnector(GCConnectorType.Relay, $"1:2"));
                                connectors.Add(new GCConnector(GCConnectorType.Relay, $"1:3"));
                                connectors.Add(new GCConnector(GCConnectorType.Relay, $"1:4"));
                                connectors.Add(new GCConnector(GCConnectorType.Sensor, $"2:1"));
                                connectors.Add(new GCConnector(GCConnectorType.Sensor, $"2:2"));
                                connectors.Add(new GCConnector(GCConnectorType.Sensor, $"2:3"));
                                connectors.Add(new GCConnector(GCConnectorType.Sensor, $"2:4"));
                                break;
                            case "RELAY":
                                for (var i = 1; i <= numberOfPorts; i++)
                                {
                                    var connectorID = $"{moduleAddress}:{i}";
                                    connectors.Add(new GCConnector(GCConnectorType.Relay, connectorID));
                                }
                                break;
                            // Each port is asked for its setup with get_IR. A reply whose third
                            // field is SENSOR or SENSOR_NOTIFY marks the port as a sensor. Any
                            // error, or no reply within 1 s, cancels the linked read and leaves
                            // the port as IR.
                            case "IR":
                                for (var i = 1; i <= numberOfPorts; i++)
                                {
                                    var isSensor = false;
                                    var deviceId = $"{moduleAddress}:{i}";
                                    var readCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                                    await SendCommand($"get_IR,{deviceId}\r");
                                    try
                                    {
                                        var message = await _socket.InputStream.ReadMessages(MessageSeparator, readCts.Token).TimeoutAfter(1000);
                                        var irInfoParts = message[0].Trim().Split(',');
                                        if (irInfoParts.Length == 3)
                                        {
                                            var deviceAttributes = irInfoParts[2];
                                            if (deviceAttributes == "SENSOR" || deviceAttributes == "SENSOR_NOTIFY")
                                            {
                                                isSensor = true;
                                            }
                                        }
                                    }                                    
                                    catch { readCts.Cancel(); }
                                    finally { readCts.Dispose(); }
                                    if (isSensor)
                                    {
                                        connectors.Add(new GCConnector(GCConnectorType.Sensor, deviceId));
                                    }
                                    else
                                    {
                                        connectors.Add(new GCConnector(GCConnectorType.IR, deviceId));
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            return connectors.ToArray();
        }

        /// <summary>
        /// Encodes the command as UTF-8, then writes and flushes it; any reply is left to the
        /// caller or the read loop.
        /// </summary>
        private async Task SendCommand(string command)
        {
            var buffer = Encoding.UTF8.GetBytes(command);            
            await _socket.OutputStream.WriteAsync(buffer, 0, buffer.Length);
            _socket.OutputStream.Flush();
        }

        /// <summary>
        /// The entry is registered before sending so a fast reply cannot arrive before anyone is
        /// waiting for it. The result is the full trimmed reply line. After 5 s without a reply,
        /// the entry is removed and a TimeoutException naming the expected reply is thrown.
        /// </summary>
        private async Task<string> SendCommandAndReadResponse(string command, string responseStart, CancellationToken cancellationToken)
        {
            var taskSource = new TaskCompletionSource<string>();
            _commandResponses.TryAdd(responseStart, taskSource);
            await SendCommand(command);            
            try
            {
                return await taskSource.Task.TimeoutAfter(5000, cancellationToken);
            }
            catch (TimeoutException tex)
            {
                _commandResponses.TryRemove(responseStart, out taskSource);
                throw new TimeoutException($"Timed out waiting for \"{responseStart}\"", tex);
            }
        }

        /// <summary>
        /// Runs until cancellation or any exception, which is swallowed. The finally block then
        /// clears _readingData and cancels the current task, so the worker sees the disconnect.
        /// </summary>
        private async void StartReadThread(CancellationToken cancellationToken)
        {
            try
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    var messages = await _socket.InputStream.ReadMessages(MessageSeparator, cancellationToken);
                    if (messages != null)
                    {
                        foreach (var message in messages)
                        {
                            var trimmed = message.Trim();
                            var parts = trimmed.Split(',');
                            // Only messages with at least three comma fields are checked for
                            // state. For example, "state,1:1,0" sets every non-IR variable on 1:1
                            // to "0". Every message, short or not, is still checked against the
                            // pending replies below.
                            if (parts.Length > 2)
                            {
                                var command = parts[0];
                                switch (command)
                                {
                                    case "state":
                                    case "setstate":
                                        string port = parts[1];
                                        string state = parts[2];
                                        UpdateStateVariables(port, state);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            // "completeir,1:1,1" for IR
                            foreach (var kvp in _commandResponses.Keys.ToArray())
                            {
                                bool isMatch;
                                // IR completions must match exactly, because the key
                                // "completeir,1:1,1" would also prefix "completeir,1:1,12". Other
                                // keys match by prefix, so "state,1:1" accepts "state,1:1,0".
                                if (kvp.StartsWith("completeir"))
                                {
                                    isMatch = trimmed == kvp;
                                }
                                else
                                {
                                    isMatch = trimmed.StartsWith(kvp);
                                }
                                if (isMatch)
                                {
                                    if (_commandResponses.TryRemove(kvp, out var tcs))
                                    {
                                        tcs.SetResult(trimmed);
                                    }
                                }
                            }                            
                        }
                    }
                }
            }
            catch 
            {
            }
            finally
            {
                _readingData = false;
                CancelCurrentTask();
            }
        }

        /// <summary>
        /// IR variables are excluded because they hold no state. Several variables can share one
        /// address, and each of them receives the value.
        /// </summary>
        private void UpdateStateVariables(string connectorAddress, string value)
        {
            var variables = Variables.Cast<GCVariable>().Where(v => v.ConnectorType != GCConnectorType.IR && v.ConnectorAddress == connectorAddress);
            foreach (var v in variables)
            {
                v.SetVariable(value);
            }
        }
    }
}
