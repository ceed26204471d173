/*
 * Exposes a blocking MQTT client to scripts, built on MQTTnet. connect builds client options from
 * an optional URL and then an options dictionary. publish, subscribe and unsubscribe each wait on
 * one library call, bounded by a token source built from a timeout and the plugin's cancellation
 * token. The library's receive event pushes incoming application messages into a blocking queue,
 * which readMessage drains and anyMessages inspects. The client and the queue are the shared
 * state, and connect and disconnect reset both through Dispose, so each connect starts with a
 * fresh client and an empty queue. Errors caught in these methods, other than cancellations, reach
 * the script as JavaScript errors that hold only the message text.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Jint;
using Jint.Native.Object;
using Jint.Runtime;
using MQTTnet;
using MQTTnet.Formatter;
using System.Linq;
using System.Collections.Generic;
using MQTTnet.Protocol;
using System.Collections.Concurrent;
using MQTTnet.Packets;
using System.Buffers;
using System.Security.Cryptography.X509Certificates;
using System.IO;

namespace AlveMex.Communication
{
    /// <summary>
    /// Holds at most one MQTTnet client and its message queue at a time. Both fields are null
    /// before the first connect and after any disconnect or failed connect.
    /// </summary>
    internal class JSMqttClient : JSPluginDependentObject
    {
        /// <summary>
        /// Generated once per instance as 32 hex digits without dashes, so reconnecting without a
        /// clientId option reuses the same client identifier.
        /// </summary>
        private readonly string _defaultClientId;
         
        /// <summary>
        /// Filled by the receive handler and drained by readMessage. Each successful connect
        /// replaces it with a new empty queue, and Dispose disposes it and sets it to null.
        /// </summary>
        private BlockingCollection<JSMqttMessage> _messages;
        /// <summary>
        /// Assigned just before each connect attempt and set to null again by Dispose, so it is
        /// non-null only while a client exists.
        /// </summary>
        private IMqttClient _socket;

        public JSMqttClient()
        {
            _defaultClientId = Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Never throws on a missing client or queue; it returns false instead. It only reads the
        /// queue count, so it neither removes nor waits for a message.
        /// </summary>
        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public bool anyMessages()
        {
            if (isConnected && _messages != null && _messages.Count > 0)
                return true;

            return false;
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void connect(string uri)
        {
            // Passing null options means the URL alone decides the host, port, transport and
            // credentials.
            connect(uri, null);
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void connect(IDictionary<string, object> options)
        {
            // Without a URL, the host must come from the host option. The port starts at 1883, and
            // TLS and WebSocket stay off because no scheme is read.
            connect(null, options);
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void connect(string url, IDictionary<string, object> options)
        {
            // Drops any previous client and its queued messages first, so calling connect again
            // replaces the old connection rather than adding a second one.
            Dispose();

            try
            {
                // Starting values used when neither the URL nor the options set them. A timeout of
                // -1 matches what a zero timeout option is mapped to, and the nullable settings
                // left null keep the library's defaults.
                var useTls = false;
                var useWebSocket = false;
                var host = default(string);
                var port = 1883;
                var keepAlive = 60;
                var clientId = _defaultClientId;
                var protocolVersion = 0;
                var cleanSession = true;
                var timeout = -1;
                var communicationTimeout = 0;
                var username = default(string);
                var password = default(string);
                var sessionExpiryInterval = default(uint?);
                var receiveMaximum = default(ushort?);
                var maximumPacketSize = default(uint?);
                var topicAliasMaximum = default(ushort?);
                var requestResponseInformation = default(bool?);
                var requestProblemInformation = default(bool?);
                var authenticationMethod = default(string);
                var authenticationData = default(byte[]);
                var rejectUnauthorized = true;

                if (url != null)
                {
                    // new Uri throws on a malformed URL; the catch below cleans up and turns that
                    // into a JavaScript error.
                    var mqttUri = new Uri(url);
                    host = mqttUri.Host;

                    if (!string.IsNullOrEmpty(mqttUri.UserInfo))
                    {
                        // Splits on every colon. For example, "user:secret" gives username "user"
                        // and password "secret", "user" alone gives an empty password, and three
                        // or more pieces set neither. Each piece is percent-decoded, so an escaped
                        // colon can appear inside either part.
                        var userInfoParts = mqttUri.UserInfo.Split(new char[] { ':' });
                        if (userInfoParts.Length == 2)
                        {
                            username = Uri.UnescapeDataString(userInfoParts[0]);
                            password = Uri.UnescapeDataString(userInfoParts[1]);
                        }
                        else if (userInfoParts.Length == 1)
                        {
                            username = Uri.UnescapeDataString(userInfoParts[0]);
                            password = string.Empty;
                        }
                    }

                    // The scheme picks the transport: mqtts and tls turn TLS on and move the
                    // default port to 8883, and ws and wss select WebSocket. mqtt and tcp keep
                    // plain TCP on 1883, and any other scheme throws.
                    switch (mqttUri.Scheme.ToLower())
                    {
                        case "mqtts":
                        case "tls":
                        {
                            useTls = true;
                            port = 8883;
                            break;
                        }
                        case "ws":
                        case "wss":
                        {
                            useWebSocket = true;
                            break;
                        }
                        case "mqtt":
                        case "tcp":
                        {
                            break;
                        }
                        default:
                            throw new NotSupportedException("Unsupported MQTT Scheme");
                    }

                    if (!mqttUri.IsDefaultPort)
                    {
                        port = mqttUri.Port;
                    }
                }

                if (options != null)
                {
                    // Options are applied after the URL, so any key given here overrides what the
                    // URL set. Unknown keys are ignored, and a value of the wrong type makes its
                    // cast throw, which fails the whole connect.
                    foreach (var option in options)
                    {
                        switch (option.Key)
                        {
                            case "host":
                                host = (string)option.Value;
                                break;
                            case "port":
                                // Convert.ToInt32 accepts any boxed number, such as the doubles
                                // scripts pass, and rounds a fractional value to the nearest
                                // integer.
                                port = Convert.ToInt32(option.Value);
                                break;
                            case "keepalive":
                                keepAlive = Convert.ToInt32(option.Value);
                                break;
                            case "clientId":
                                clientId = (string)option.Value;
                                break;
                            case "protocolVersion":
                                protocolVersion = Convert.ToInt32(option.Value);
                                break;
                            case "clean":
                                cleanSession = (bool)option.Value;
                                break;
                            case "communicationTimeout":
                                communicationTimeout = Convert.ToInt32(option.Value);
                                break;
                            case "timeout":
                                timeout = Convert.ToInt32(option.Value);
                                // Zero is treated as no timeout, so both end up as -1.
                                if (timeout == 0)
                                    timeout = -1;
                                break;

                            //
                            // WithCredentials
                            //
                            case "username":
                                username = (string)option.Value;
                                break;
                            case "password":
                                password = (string)option.Value;
                                break;

                            //
                            // WithSessionExpiryInterval
                            // minimum : 0, default : 4294967295
                            //
                            case "sessionExpiryInterval":
                                // Convert.ToUInt32 throws on negative or too-large values, so an
                                // out-of-range number fails the connect instead of wrapping
                                // around.
                                sessionExpiryInterval = Convert.ToUInt32(option.Value);
                                break;

                            //
                            // WithReceiveMaximum
                            // minimum : 0, default : 65535
                            //
                            case "receiveMaximum":
                                receiveMaximum = Convert.ToUInt16(option.Value);
                                break;

                            //
                            // WithMaximumPacketSize
                            // minimum : 0, default : 268435460
                            //
                            case "maximumPacketSize":
                                maximumPacketSize = Convert.ToUInt32(option.Value);
                                break;

                            //
                            // WithTopicAliasMaximum
                            // minimum : 0, default : 0
                            //
                            case "topicAliasMaximum":
                                topicAliasMaximum = Convert.ToUInt16(option.Value);
                                break;

                            //
                            // WithRequestResponseInformation
                            // default : false
                            //
                            case "requestResponseInformation":
                                requestResponseInformation = (bool)option.Value;
                                break;

                            //
                            // WithRequestProblemInformation
                            // default : false
                            //
                            case "requestProblemInformation":
                                requestProblemInformation = (bool)option.Value;
                                break;

                            //
                            // WithAuthentication
                            //
                            case "authenticationMethod":
                                authenticationMethod = (string)option.Value;
                                break;
                            case "authenticationData":
                                authenticationData = (byte[])option.Value;
                                break;

                            case "rejectUnauthorized":
                                rejectUnauthorized = (bool)option.Value;
                                break;

                            // Local Certs
                            case "key":
                            {
                                _ = (string)option.Value;
                                break;
                            }
                            case "cert":
                            {
                                _ = (string)option.Value;
                                break;
                            }
                            case "ca":
                            {
                                _ = (string)option.Value;
                                break;
                            }
                        }
                    }
                }

                // Settings still null or at their neutral starting values are not passed to the
                // builder, so the library's own defaults apply to them.
                var clientOptionsBuilder = new MqttClientOptionsBuilder();
                if (useWebSocket)
                {
                    // The WebSocket transport receives the original URL unchanged, so the host and
                    // port values, including the host and port options, only affect the TCP
                    // transport.
                    clientOptionsBuilder.WithWebSocketServer(o => o.WithUri(url));
                }
                else
                {
                    clientOptionsBuilder.WithTcpServer(host, port);
                }

                if (useTls)
                {
                    // Setting rejectUnauthorized to false relaxes all three checks at once:
                    // untrusted certificates, chain errors and revocation errors are all accepted.
                    var ignoreCertificateErrors = !rejectUnauthorized;
                    clientOptionsBuilder.WithTlsOptions(o => o
                        .UseTls(true)
                        .WithAllowUntrustedCertificates(ignoreCertificateErrors)
                        .WithIgnoreCertificateChainErrors(ignoreCertificateErrors)
                        .WithIgnoreCertificateRevocationErrors(ignoreCertificateErrors));
                }

                // The value is read as seconds, so the starting 60 gives a 60-second keepalive
                // period. Zero or below disables keepalive entirely.
                if (keepAlive > 0)
                {
                    clientOptionsBuilder.WithKeepAlivePeriod(TimeSpan.FromSeconds(keepAlive));
                }
                else
                {
                    clientOptionsBuilder.WithNoKeepAlive();
                }

                clientOptionsBuilder.WithClientId(clientId);

                // Zero keeps the library's default protocol version; any other integer is cast
                // straight to MqttProtocolVersion.
                if (protocolVersion != 0)
                {
                    clientOptionsBuilder.WithProtocolVersion((MqttProtocolVersion)protocolVersion);
                }

                clientOptionsBuilder.WithCleanSession(cleanSession);

                // Only a positive communicationTimeout, in seconds, replaces the library's default
                // communication timeout.
                if (communicationTimeout > 0)
                {
                    clientOptionsBuilder.WithTimeout(TimeSpan.FromSeconds(communicationTimeout));
                }

                // Credentials are sent only when a non-empty username is known. A password given
                // without a username is not sent.
                if (!string.IsNullOrEmpty(username))
                {
                    clientOptionsBuilder.WithCredentials(username, password);
                }

                if (sessionExpiryInterval.HasValue)
                {
                    clientOptionsBuilder.WithSessionExpiryInterval(sessionExpiryInterval.Value);
                }

                if (receiveMaximum.HasValue)
                {
                    clientOptionsBuilder.WithReceiveMaximum(receiveMaximum.Value);
                }

                if (maximumPacketSize.HasValue)
                {
                    clientOptionsBuilder.WithMaximumPacketSize(maximumPacketSize.Value);
                }

                if (topicAliasMaximum.HasValue)
                {
                    clientOptionsBuilder.WithTopicAliasMaximum(topicAliasMaximum.Value);
                }

                if (requestResponseInformation.HasValue)
                {
                    clientOptionsBuilder.WithRequestResponseInformation(requestResponseInformation.Value);
                }

                if (requestProblemInformation.HasValue)
                {
                    clientOptionsBuilder.WithRequestProblemInformation(requestProblemInformation.Value);
                }

                // The method alone turns enhanced authentication on; the data may stay null.
                if (authenticationMethod != null)
                {
                    clientOptionsBuilder.WithEnhancedAuthentication(authenticationMethod, authenticationData);
                }

                // A new client comes from the shared factory on every connect. It is stored before
                // connecting so that the catch block's Dispose can release it if the connect
                // fails.
                _socket = Factory.CreateMqttClient();
                // The token source is disposed as soon as the connect wait ends, whether it
                // succeeded or threw.
                using (var cts = new TimeoutTokenSource(timeout, Plugin.CancellationToken))
                {
                    _socket.ConnectAsync(clientOptionsBuilder.Build(), cts.Token).WaitAndDiscardAggregateExceptions(cts);
                }

                // The queue and the receive handler are set up only after the connect call
                // returns, so messages are queued only from here on. Every later subscription
                // feeds this same queue.
                _messages = new BlockingCollection<JSMqttMessage>();
                // The handler queues synchronously and returns a completed task, so the library
                // never waits on script-side work.
                _socket.ApplicationMessageReceivedAsync += e => { OnApplicationMessageReceived(e); return Task.CompletedTask; };
            }
            catch (Exception e)
            {
                // Releases the partly created client before rethrowing, so a failed connect leaves
                // isConnected false and no stale queue behind.
                Dispose();
                throw GenerateException(e);
            }
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void disconnect()
        {
            disconnect(null);
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void disconnect(IDictionary<string, object> options)
        {
            try
            {
                // An absent or already disconnected client returns early, yet the finally block
                // still runs Dispose, so queued messages are dropped in every case.
                if (_socket == null)
                    return;

                if (!_socket.IsConnected)
                    return;

                var reasonString = default(string);
                // Unlike the other operations, disconnect starts with a finite timeout of 1000. A
                // timeout option of 0 switches it to -1, as elsewhere.
                var timeout = 1000;

                if (options != null)
                {
                    foreach (var option in options)
                    {
                        switch (option.Key)
                        {
                            // MqttClientDisconnectOptions
                            case "reasonString":
                                reasonString = (string)option.Value;
                                break;
                            case "timeout":
                                timeout = Convert.ToInt32(option.Value);
                                if (timeout == 0)
                                    timeout = -1;
                                break;
                        }
                    }
                }

                using (var cts = new TimeoutTokenSource(timeout, Plugin.CancellationToken))
                {
                    // A reason string needs explicit disconnect options; without one, the
                    // builder's default options are sent.
                    if (reasonString != null)
                    {
                        var clientOptions = new MqttClientDisconnectOptions
                        {
                            ReasonString = reasonString
                        };
                        _socket.DisconnectAsync(clientOptions, cts.Token).WaitAndDiscardAggregateExceptions(cts);
                    }
                    else
                    {
                        _socket.DisconnectAsync(new MqttClientDisconnectOptionsBuilder().Build(), cts.Token).WaitAndDiscardAggregateExceptions(cts);
                    }
                }
            }
            catch (Exception e)
            {
                // The wrapped error propagates only after the finally block below has released the
                // client and queue.
                throw GenerateException(e);
            }
            finally
            {
                // Runs on success, failure and early return alike, so a later call must connect
                // again before publishing or reading.
                Dispose();
            }
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public bool isConnected
        {
            get
            {
                // Returns false instead of throwing when connect has not run or Dispose has
                // cleared the client.
                if (_socket == null)
                    return false;

                return _socket.IsConnected;
            }
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void publish(string topic, string payload)
        {
            // String payloads are encoded as UTF-8 before publishing. For example, "hi" becomes
            // the two bytes 0x68 0x69.
            publish(topic, Encoding.UTF8.GetBytes(payload), null);
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void publish(string topic, string payload, IDictionary<string, object> options)
        {
            publish(topic, Encoding.UTF8.GetBytes(payload), options);
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void publish(string topic, byte[] payload)
        {
            publish(topic, payload, null);
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void publish(string topic, byte[] payload, IDictionary<string, object> options)
        {
            try
            {
                // Without options, a message is sent at QoS 0, without the retain flag and without
                // any MQTT 5 properties.
                var qos = 0;
                var retainFlag = false;
                var payloadFormatIndicator = default(int?);
                var messageExpiryInterval = default(uint?);
                var topicAlias = default(ushort?);
                var responseTopic = default(string);
                var correlationData = default(byte[]);
                var userProperty = default(IDictionary<string, object>);
                var subscriptionIdentifier = default(uint?);
                var contentType = default(string);
                var timeout = -1;

                if (options != null)
                {
                    foreach (var option in options)
                    {
                        switch (option.Key)
                        {
                            case "qos":
                                // The integer is cast to MqttQualityOfServiceLevel when the
                                // message is built, so 0, 1 and 2 select at-most-once,
                                // at-least-once and exactly-once delivery.
                                qos = Convert.ToInt32(option.Value);
                                break;

                            case "retain":
                                retainFlag = (bool)option.Value;
                                break;

                            //
                            // WithPayloadFormatIndicator
                            // 0: Unspecified bytes, 1: UTF8 bytes
                            //
                            case "payloadFormatIndicator":
                                payloadFormatIndicator = Convert.ToInt32(option.Value);
                                break;

                            //
                            // WithMessageExpiryInterval
                            // minimum : 0, default : 4294967295
                            //
                            case "messageExpiryInterval":
                                messageExpiryInterval = Convert.ToUInt32(option.Value);
                                break;

                            //
                            // WithTopicAlias
                            // minimum : 0, default : 65535
                            //
                            case "topicAlias":
                                topicAlias = Convert.ToUInt16(option.Value);
                                break;

                            //
                            // WithResponseTopic
                            //
                            case "responseTopic":
                                responseTopic = (string)option.Value;
                                break;

                            //
                            // WithCorrelationData
                            //
                            case "correlationData":
                                correlationData = (byte[])option.Value;
                                break;

                            //
                            // WithUserProperty
                            //
                            case "userProperties":
                                // The as cast turns a non-dictionary value into null, which adds
                                // no user properties. Wrong types for most other keys make their
                                // casts throw instead.
                                userProperty = option.Value as IDictionary<string, object>;
                                break;

                            //
                            // WithSubscriptionIdentifier
                            // minimum : 0, default : 2147483647
                            //
                            case "subscriptionIdentifier":
                                subscriptionIdentifier = Convert.ToUInt32(option.Value);
                                break;

                            //
                            // WithContentType
                            //
                            case "contentType":
                                contentType = (string)option.Value;
                                break;

                            //
                            // Timeout
                            //
                            case "timeout":
                                timeout = Convert.ToInt32(option.Value);
                                if (timeout == 0)
                                    timeout = -1;
                                break;
                        }
                    }
                }

                var msgBuilder = new MqttApplicationMessageBuilder()
                    .WithTopic(topic)
                    .WithPayload(payload)
                    .WithQualityOfServiceLevel((MqttQualityOfServiceLevel)qos)
                    .WithRetainFlag(retainFlag);

                if (payloadFormatIndicator.HasValue)
                {
                    msgBuilder
                        .WithPayloadFormatIndicator((MqttPayloadFormatIndicator)payloadFormatIndicator.Value); //0: Unspecified bytes, 1: UTF8 bytes
                }

                if (messageExpiryInterval.HasValue)
                {
                    msgBuilder
                        .WithMessageExpiryInterval(messageExpiryInterval.Value); // minimum : 0, maximum : 4294967295
                }

                if (topicAlias.HasValue)
                {
                    msgBuilder
                        .WithTopicAlias(topicAlias.Value); // minimum : 0, maximum : 65535
                }

                if (responseTopic != null)
                {
                    msgBuilder
                        .WithResponseTopic(responseTopic);
                }

                if (correlationData != null)
                {
                    msgBuilder
                        .WithCorrelationData(correlationData);
                }

                if (userProperty != null)
                {
                    // Each value is sent as the text from its ToString. For example, a script
                    // number 5 becomes the property value "5".
                    foreach (var p in userProperty)
                    {
                        msgBuilder.WithUserProperty(p.Key, p.Value.ToString());
                    }
                }

                if (subscriptionIdentifier.HasValue)
                {
                    msgBuilder
                        .WithSubscriptionIdentifier(subscriptionIdentifier.Value); // minimum : 0, maximum : 2147483647
                }

                if (contentType != null)
                {
                    msgBuilder
                        .WithContentType(contentType);
                }

                // Publishing uses the same bounded wait as connect, and the token source is
                // disposed when the wait ends.
                using (var cts = new TimeoutTokenSource(timeout, Plugin.CancellationToken))
                {
                    _socket.PublishAsync(msgBuilder.Build(), cts.Token).WaitAndDiscardAggregateExceptions(cts);
                }
            }
            catch (Exception e)
            {
                throw GenerateException(e);
            }
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public object readMessage()
        {
            return readMessage(null);
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public object readMessage(IDictionary<string, object> options)
        {
            try
            {
                // A client that is not connected makes this throw, and the catch turns that into a
                // JavaScript error. Messages still queued from an earlier connection cannot be
                // read once the client reports disconnected.
                if (!_socket.IsConnected)
                    throw new Exception("MQTTClient is not connected.");

                var timeout = -1;

                //
                // Timeout
                //
                if (options != null)
                {
                    foreach (var option in options)
                    {
                        if (option.Key == "timeout")
                        {
                            // Only the timeout key is read. A value of 0 maps to -1, which makes
                            // TryTake wait until a message arrives or the plugin token is
                            // cancelled.
                            timeout = Convert.ToInt32(option.Value);
                            if (timeout == 0)
                                timeout = -1;
                        }
                    }
                }

                // TryTake removes the oldest queued message. If the timeout passes first, it
                // returns false and a TimeoutException is thrown, which reaches the script as a
                // JavaScript error. Plugin cancellation instead throws OperationCanceledException,
                // which GenerateException passes through unchanged.
                if (!_messages.TryTake(out var msg, timeout, Plugin.CancellationToken))
                {
                    throw new TimeoutException();
                }

                return msg;
            }
            catch (Exception e)
            {
                throw GenerateException(e);
            }
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void subscribe(string topic)
        {
            // A single topic is wrapped in a one-element array, so every overload ends in the
            // array form.
            subscribe(new object[] { topic }, null);
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void subscribe(string topic, IDictionary<string, object> options)
        {
            subscribe(new object[] { topic }, options);
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void subscribe(object[] topics)
        {
            subscribe(topics, null);
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void subscribe(object[] topics, IDictionary<string, object> options)
        {
            try
            {
                // All topics in one call share these settings. When the filters are built, unset
                // flags become false and retain handling becomes SendAtSubscribe.
                var qos = 0;
                var noLocal = default(bool?);
                var retainAsPublished = default(bool?);
                var retainHandling = default(MqttRetainHandling?);
                var subscriptionIdentifier = default(uint?);
                var userProperty = default(IDictionary<string, object>);
                var timeout = -1;

                if (options != null)
                {
                    foreach (var option in options)
                    {
                        switch (option.Key)
                        {
                            case "qos":
                                qos = Convert.ToInt32(option.Value);
                                break;

                            //
                            // WithNoLocalFlag
                            //
                            case "nl":
                                noLocal = (bool)option.Value;
                                break;

                            //
                            // WithRetainAsPublishedFlag
                            //
                            case "rap":
                                retainAsPublished = (bool)option.Value;
                                break;

                            //
                            // WithRetainHandling
                            //
                            case "rh":
                                // The script gives retain handling as an integer, which is cast
                                // straight to MqttRetainHandling.
                                retainHandling = (MqttRetainHandling)Convert.ToInt32(option.Value);
                                break;

                            //
                            // WithSubscriptionIdentifier
                            // minimum : 0, default : 2147483647
                            //
                            case "subscriptionIdentifier":
                                subscriptionIdentifier = Convert.ToUInt32(option.Value);
                                break;

                            //
                            // WithUserProperty
                            //
                            case "userProperties":
                                userProperty = option.Value as IDictionary<string, object>;
                                break;

                            case "timeout":
                                timeout = Convert.ToInt32(option.Value);
                                if (timeout == 0)
                                    timeout = -1;
                                break;
                        }
                    }
                }

                var clientOptions = new MqttClientSubscribeOptionsBuilder();
                // Each element must be a string, otherwise the cast throws and nothing is
                // subscribed. For example, ["a/#", "b"] with qos 1 adds two filters, both at QoS
                // 1.
                foreach (var topic in topics)
                {
                    clientOptions.WithTopicFilter((string)topic, (MqttQualityOfServiceLevel)qos, noLocal ?? false, retainAsPublished ?? false, retainHandling ?? MqttRetainHandling.SendAtSubscribe);
                }

                if (subscriptionIdentifier.HasValue)
                {
                    clientOptions.WithSubscriptionIdentifier(subscriptionIdentifier.Value);
                }

                if (userProperty != null)
                {
                    foreach (var p in userProperty)
                    {
                        clientOptions.WithUserProperty(p.Key, p.Value.ToString());
                    }
                }

                // One subscribe request carries all the filters and is waited on under the same
                // timeout and plugin cancellation pairing.
                using (var cts = new TimeoutTokenSource(timeout, Plugin.CancellationToken))
                {
                    _socket.SubscribeAsync(clientOptions.Build(), cts.Token).WaitAndDiscardAggregateExceptions(cts);
                }
            }
            catch (Exception e)
            {
                throw GenerateException(e);
            }
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void unsubscribe(string topic)
        {
            unsubscribe(new object[] { topic }, null);
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void unsubscribe(string topic, IDictionary<string, object> options)
        {
            unsubscribe(new object[] { topic }, options);
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void unsubscribe(object[] topics)
        {
            unsubscribe(topics, null);
        }

        [ObfuscationAttribute(Feature = "renaming", Exclude = true)]
        public void unsubscribe(object[] topics, IDictionary<string, object> options)
        {
            try
            {
                var userProperties = default(IDictionary<string, object>);
                var timeout = -1;

                if (options != null)
                {
                    foreach (var option in options)
                    {
                        switch (option.Key)
                        {
                            case "userProperties":
                                userProperties = option.Value as IDictionary<string, object>;
                                break;
                            case "timeout":
                                timeout = Convert.ToInt32(option.Value);
                                if (timeout == 0)
                                    timeout = -1;
                                break;
                        }
                    }
                }

                // ToList runs Cast<string> right away, so a non-string topic throws before
                // anything is sent.
                var unsubscribeOptions = new MqttClientUnsubscribeOptions
                {
                    TopicFilters = topics.Cast<string>().ToList(),
                };

                if (userProperties != null)
                {
                    // User properties are copied into MqttUserProperty objects one by one, each
                    // value taken from its ToString.
                    var up = new List<MqttUserProperty>();
                    foreach (var p in userProperties)
                        up.Add(new MqttUserProperty(p.Key, p.Value.ToString()));

                    unsubscribeOptions.UserProperties = up;
                }

                using (var cts = new TimeoutTokenSource(timeout, Plugin.CancellationToken))
                {
                    _socket.UnsubscribeAsync(unsubscribeOptions, cts.Token).WaitAndDiscardAggregateExceptions(cts);
                }
            }
            catch (Exception e)
            {
                throw GenerateException(e);
            }
        }


        /// <summary>
        /// One factory is shared by all instances, while each connect still creates its own client
        /// from it.
        /// </summary>
        private static readonly MqttClientFactory Factory = new MqttClientFactory();

        /// <summary>
        /// Only the message text is copied into a plain script object, so the exception type and
        /// stack trace are not visible to the script.
        /// </summary>
        private JavaScriptException CreateJavaScriptException(Exception exception)
        {
            var error = new ObjectInstance(JSDefaultEngine.Engine) { Extensible = true };
            error.Put("message", exception.Message, false);
            return new JavaScriptException(error);
        }

        /// <summary>
        /// Releases the queue and then the client, swallowing errors from each. It sets both fields
        /// to null, so repeated calls do nothing and isConnected reports false.
        /// </summary>
        private void Dispose()
        {
            if (_messages != null)
            {
                try
                {
                    _messages.Dispose();
                }
                catch
                {
                }
                _messages = null;
            }
            if (_socket != null)
            {
                try
                {
                    _socket.Dispose();
                }
                catch
                {
                }
                _socket = null;
            }
        }

        private Exception GenerateException(Exception ex)
        {
            // Cancellations are passed on as they are, so a cancelled operation still surfaces as
            // a cancellation. Everything else becomes a JavaScript error.
            if (ex is TaskCanceledException || ex is OperationCanceledException)
                return ex;

            return CreateJavaScriptException(ex);
        }

        /// <summary>
        /// Called from the client's receive event. The payload sequence is copied into a new array,
        /// so each queued message owns its bytes.
        /// </summary>
        private void OnApplicationMessageReceived(MqttApplicationMessageReceivedEventArgs e)
        {
            try
            {
                // Any error here is swallowed so the receive event never sees it, for example when
                // Dispose has disposed or cleared the queue while a message was arriving.
                var message = e?.ApplicationMessage;
                if (message != null)
                    _messages.TryAdd(new JSMqttMessage
                        { topic = message.Topic, payload = new JSMqttPayload(message.Payload.ToArray()) });
            }
            catch
            {
                // ignore all errors, because this would crash the app
            }
        }

        /// <summary>
        /// Resolves fileName inside the Certificates folder under the current project path and
        /// loads it as an X509 certificate.
        /// </summary>
        private X509Certificate ReadCertificate(string fileName)
        {
            return new X509Certificate(Path.Combine(
                DeviceService.Current.AppManager.GetProjectPath(),
                "Certificates", fileName), "");
        }
    }
}
