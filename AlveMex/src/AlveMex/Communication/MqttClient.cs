/*
 * Bridges device variables to an MQTT broker through MQTTnet. Connect creates a fresh client and
 * attaches its handlers. PrepareWorker subscribes once for each distinct top-level wildcard, taken
 * from the variables' subscribe topics. Each incoming message is routed to the variables whose
 * subscribe topic matches exactly, and a value is pulled from it by JSONPath, XPath or regular
 * expression. Setting a variable from the view publishes to that variable's topic. The
 * _disconnecting flag tells a requested disconnect apart from an unexpected one, which cancels the
 * current task.
 */
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using AlveMex.Net.Mqtt;
using MQTTnet;
using System.Buffers;
using MQTTnet.Protocol;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.XPath;

namespace AlveMex.Communication
{
    class MqttClient : BaseDeviceSource
    {
        /// <summary>
        /// A single factory is shared by all instances; each Connect creates a new client from it.
        /// </summary>
        private static readonly MqttClientFactory _factory = new MqttClientFactory();
        private const int Timeout = 5000;
        private IMqttClient _socket;
        /// <summary>
        /// This flag is set only by Disconnect, so OnDisconnected cancels work only when the broker
        /// drops the link on its own.
        /// </summary>
        private bool _disconnecting = false;
        /// <summary>
        /// This identifier is generated once per instance and used whenever ClientID is empty, so
        /// reconnects keep the same identity.
        /// </summary>
        private readonly string _defaultClientId;

        public string ClientId => Data.ClientID;
        public string HostName => Data.HostName;
        public int Port => Data.Port;
        public string Username => Data.Username;
        public string Password => Data.Password;
        public bool Tls => Data.TLS;
        protected override bool CanConnect => NetworkInformation.IsAccessible(host: HostName);

        internal override bool ShowExceptionMessage => true;

        public new AlveMex.Data.MqttClient Data => base.Data as AlveMex.Data.MqttClient;

        public MqttClient(Data.MqttClient data) : base(data, new DefaultVariableGenerator())
        {
            _defaultClientId = Guid.NewGuid().ToString();
        }

        public override bool CanMerge(BaseDeviceSource source)
        {
            // MQTT sources never merge, even when they point at the same broker.
            return false;
        }

        public override bool CanSyncDeviceObjects => false;

        public override IEditor CreateVariableEditor(AlveMex.Data.BaseDeviceVariable variableData)
        {
            return new MqttVariableEditor(this, variableData as AlveMex.Data.MqttVariable);
        }

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new MqttVariable(data as AlveMex.Data.MqttVariable);
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            _disconnecting = false;
            // The chosen ID still goes through MqttHelper.GenerateClientID before it is used.
            string clientId = !string.IsNullOrEmpty(this.ClientId) ? this.ClientId : this._defaultClientId;
            clientId = MqttHelper.GenerateClientID(clientId);

            MqttClientOptionsBuilder builder = new MqttClientOptionsBuilder()
               .WithClientId(clientId)
               .WithTcpServer(this.HostName, this.Port)
               .WithCleanSession(true);



            if (this.Tls)
            {
                builder.WithTlsOptions(o => o.UseTls());
            }

            // Credentials are sent only when both username and password are non-empty; a username
            // alone results in an anonymous connect.
            if (!string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password))
            {
                builder.WithCredentials(Username, Password);
            }

            // A new client replaces the field on every Connect; Disconnect disposes whichever
            // client the field holds.
            _socket = _factory.CreateMqttClient();

            await _socket.ConnectAsync(builder.Build(), cancellationToken);

            // Handlers are attached only after ConnectAsync succeeds, so a failed connect leaves a
            // client with no handlers.
            _socket.ApplicationMessageReceivedAsync += e => { OnApplicationMessageReceived(e); return Task.CompletedTask; };
            _socket.DisconnectedAsync += e => { OnDisconnected(e); return Task.CompletedTask; };
        }

        protected override async Task Disconnect(CancellationToken cancellationToken)
        {
            _disconnecting = true;
            await DisconnectClient(_socket, cancellationToken);
        }

        private async Task DisconnectClient(IMqttClient client, CancellationToken cancellationToken)
        {
            if (client != null)
            {
                try
                {
                    // A connected client with a reachable host gets 2500 ms to disconnect;
                    // otherwise the limit is 500 ms, so a dead link does not stall shutdown.
                    int timeout = client.IsConnected && CanConnect ? 2500 : 500;
                    await client.DisconnectAsync(new MqttClientDisconnectOptionsBuilder().Build(), cancellationToken).TimeoutAfter(timeout);
                }
                catch
                {

                }

                try
                {
                    // Disposal runs even when the disconnect failed or timed out, because the
                    // exception is swallowed above.
                    client.Dispose();
                }
                catch { }
            }
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            // The connection is checked before the 30-second wait, so a drop is seen at the start
            // of the next cycle unless OnDisconnected has already cancelled.
            if (!_socket.IsConnected)
            {
                throw new Exception("MQTT is disconnected!");
            }
            await Task.Delay(30000, cancellationToken);
        }

        protected override async Task PrepareWorker(CancellationToken cancellationToken)
        {
            var subscribedTopics = new System.Collections.Generic.List<string>();

            foreach (MqttVariable v in Variables.Cast<MqttVariable>())
            {
                // Only the first topic level is subscribed, with "/#" appended. For example,
                // "home/kitchen/light" gives "home/#", and "/home/kitchen" gives "/home/#".
                // Variables sharing a root need only one subscription.
                string topic = v.SubscribeTopic.ReplaceAlveMexFlags();

                if (!string.IsNullOrEmpty(topic))
                {
                    string levels;
                    if (topic.StartsWith("/"))
                    {
                        levels = "/" + topic.Substring(1).Split('/')[0] + "/#";
                    }
                    else
                    {
                        levels = topic.Split('/')[0] + "/#";
                    }

                    if (!subscribedTopics.Contains(levels))
                    {
                        subscribedTopics.Add(levels);
                        // Subscriptions always use AtMostOnce, whatever each variable's
                        // SubscribeQoS says. Each one is bounded by the 5000 ms Timeout.
                        await _socket.SubscribeAsync(levels, MqttQualityOfServiceLevel.AtMostOnce).TimeoutAfter(Timeout, cancellationToken);
                    }
                }
            }
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            MqttVariable v = (MqttVariable)variable;
            // When a payload template is set, it is filled with the variable name and the value,
            // and the result replaces the raw value.
            if (!string.IsNullOrEmpty(v.PublishPayload))
            {
                value = v.PublishPayload.ReplaceAlveMexFlags(variable.Name, value);
            }

            var applicationMessage = new MqttApplicationMessageBuilder()
                .WithTopic(v.PublishTopic)
                .WithPayload(value)
                .WithQualityOfServiceLevel((MqttQualityOfServiceLevel)v.PublishQoS)
                .WithRetainFlag(v.PublishRetain)
                .Build();

            await _socket.PublishAsync(applicationMessage, cancellationToken);
        }

        private void UpdateVariables(string topic, byte[] message)
        {
            // A null payload is treated as an empty string.
            string payload = message != null ? Encoding.UTF8.GetString(message, 0, message.Length) : string.Empty;

            // Topics are compared as exact strings after flag replacement. The broker-side
            // wildcard subscription is what brings the message here.
            System.Collections.Generic.IEnumerable<MqttVariable> variables = Variables.Cast<MqttVariable>().Where(v => v.SubscribeTopic.ReplaceAlveMexFlags() == topic);

            // The extraction mode is chosen once for the whole group. If any matching variable has
            // a path starting with "$", every path in the group is evaluated as JSONPath, even one
            // that begins with "/".
            if(variables.Where(v => v.SubscribePath != null && v.SubscribePath.StartsWith("$")).Any())
            {
                JToken obj = payload.ToJContainer();
                foreach(MqttVariable v in variables)
                {
                    if (!string.IsNullOrEmpty(v.SubscribePath))
                    {
                        // When the payload does not parse as JSON, every variable with a path
                        // receives null.
                        string val = (obj != null) ? obj.EvaluateJsonPath(v.SubscribePath) : null;
                        v.SetVariable(val);
                    }
                    else
                    {
                        v.SetVariable(payload);
                    }
                }
                
            }
            else if (variables.Where(v => v.SubscribePath != null && v.SubscribePath.StartsWith("/")).Any())
            {
                // XPath is used only when no path starts with "$" and at least one starts with
                // "/"; a path that finds nothing yields an empty string.
                XPathNavigator xpathNav = XPathFactory.Create(payload);
                foreach (MqttVariable v in variables)
                {
                    if (!string.IsNullOrEmpty(v.SubscribePath))
                    {
                        string val = xpathNav.SelectValue(v.SubscribePath);
                        if (val != null)
                        {
                            v.SetVariable(val);
                        }
                        else
                        {
                            v.SetVariable(string.Empty);
                        }
                    }
                    else
                    {
                        v.SetVariable(payload);
                    }
                }
            }
            else
            {
                // Otherwise each path is a regular expression and the variable receives the whole
                // matched text. For example, pattern "\d+" on the payload "temp=21C" gives "21".
                foreach(MqttVariable v in variables)
                {
                    if (!string.IsNullOrEmpty(v.SubscribePath))
                    {
                        Match match = Regex.Match(payload, v.SubscribePath);
                        if (match is object && match.Success)
                        {
                            v.SetVariable(match.Value);
                        }
                        else
                        {
                            v.SetVariable(string.Empty);
                        }
                    }
                    else
                    {
                        // Variables with no path receive the full payload in every mode.
                        v.SetVariable(payload);
                    }
                }
            }

        }

        public void OnDisconnected(MqttClientDisconnectedEventArgs e)
        {
            // An unexpected drop cancels the running task; during a requested Disconnect, nothing
            // is cancelled.
            if (!_disconnecting)
                CancelCurrentTask();
        }

        public void OnApplicationMessageReceived(MqttApplicationMessageReceivedEventArgs e)
        {
            MqttApplicationMessage msg = e?.ApplicationMessage;
            // Messages with no application message are ignored; the payload is copied into an
            // array before decoding.
            if (msg is object)
                UpdateVariables(msg.Topic, msg.Payload.ToArray());
        }
    }


    /// <summary>
    /// Exposes the stored publish and subscribe settings, with both QoS values narrowed to a byte.
    /// </summary>
    class MqttVariable : BaseDeviceVariable
    {
        public new AlveMex.Data.MqttVariable Data => base.Data as AlveMex.Data.MqttVariable;
        public string PublishTopic => Data.PublishTopic;
        public string SubscribeTopic => Data.SubscribeTopic;
        public string PublishPayload => Data.PublishPayload;
        public string SubscribePath => Data.SubscribePath;
        public byte PublishQoS => (byte)Data.PublishQoS;
        public byte SubscribeQoS => (byte)Data.SubscribeQoS;
        public bool PublishRetain => Data.PublishRetain;

        public MqttVariable(AlveMex.Data.MqttVariable data) : base(data)
        {
        }

        public override bool providesStatus()
        {
            // Every MQTT variable reports that it provides status, because any of them can be fed
            // from a subscribed topic.
            return true;
        }
    }
}
