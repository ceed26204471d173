/*
 * Gives JavaScript plugins a blocking WebSocket client over ClientWebSocket. Every connect, send
 * and receive waits on the async socket call with a TimeoutTokenSource that joins the per-call
 * timeout with the plugin's CancellationToken, and turns failures into a JavaScriptException
 * carrying the error message. When the plugin token is the cause, send and receive rethrow the
 * original exception unchanged. A receive that outlives its timeout is kept in _currentReceiveTask
 * so the next receive resumes it instead of starting a second read. Dispose resets both the socket
 * and that pending read, and connect and close both go through it.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Reflection;
using Jint.Native.Object;
using Jint.Runtime;


namespace AlveMex.Communication
{
    internal class JSWebSocket : JSPluginDependentObject
    {
        // See C# example at 
        // https://msdn.microsoft.com/en-us/library/system.net.websockets.clientwebsocket.receiveasync.aspx

        ClientWebSocket _socket;
        /// <summary>
        /// ClientWebSocket allows only one outstanding receive, so an unfinished read is parked
        /// here and reused instead of being abandoned.
        /// </summary>
        Task<object> _currentReceiveTask;

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public int state
        {
            get
            {
                // Before connect or after Dispose the state is None (0); otherwise it is the
                // numeric WebSocketState, e.g. Open is 2 and Closed is 5.
                if (_socket == null)
                    return (int)WebSocketState.None;
                return (int)_socket.State;
            }
        }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public void connect(string host)
        {
            // A timeout of -1 means wait without limit; the options overload maps 0 to the same
            // value.
            Connect(host, -1, null);
        }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public void connect(string host, IDictionary<string, object> options)
        {
            int timeout;
            Array subprotocols;
            parseConnectOptions(options, out timeout, out subprotocols);

            Connect(host, timeout, subprotocols);
        }

        private void Connect(string host, int timeout, Array subprotocols)
        {
            // Dispose in case of retried connection
            Dispose();

            // A fresh ClientWebSocket is made on every connect because one cannot be reconnected
            // once used.
            _socket = new ClientWebSocket();

            try
            {
                if (subprotocols != null)
                {
                    foreach (var subprotocol in subprotocols)
                    {
                        // Subprotocols must be added before ConnectAsync, since the options are
                        // fixed once connecting starts.
                        _socket.Options.AddSubProtocol(subprotocol.ToString());
                    }
                }

                using (var source = new TimeoutTokenSource(timeout, Plugin.CancellationToken))
                    _socket.ConnectAsync(new Uri(host), source.Token).WaitAndDiscardAggregateExceptions(source);
            }
            catch (Exception ex)
            {
                // A half-opened socket is discarded so state reads None and a later connect starts
                // clean.
                Dispose();
                throw CreateJavaScriptException(ex);
            }
        }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public void close()
        {
            // WebSocketCloseStatus.Empty is 1005.
            close((int)WebSocketCloseStatus.Empty);
        }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public void close(int closeCode)
        {
            close(closeCode, null);
        }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public void close(int closeCode, string reason)
        {
            try
            {
                // A close frame is sent only in states where one can go out; Connecting, Closed,
                // Aborted and never-connected sockets skip straight to Dispose.
                if (_socket != null &&
                    _socket.State != WebSocketState.Closed &&
                    _socket.State != WebSocketState.Aborted &&
                    _socket.State != WebSocketState.Connecting)
                {
                    // Note: provides a job-around for CloseAsync sometimes blocking
                    // for no reason https://github.com/dotnet/corefx/issues/21994
                    _socket.CloseOutputAsync((WebSocketCloseStatus)closeCode, reason, CancellationToken.None).TimeoutAfter(1000).
                        WaitAndDiscardAggregateExceptions();
                }
            }
            finally
            {
                // Runs even when sending the close frame throws, so after close the socket is
                // always released and state reads None.
                Dispose();
            }
        }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public void send(string message)
        {
            // Strings go as UTF-8 text frames by default; the byte[] overloads send binary frames.
            send(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, -1);
        }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public void send(string message, IDictionary<string, object> options)
        {
            int timeout;
            Encoding encoding;
            parseSendReceiveOptions(options, out timeout, out encoding);

            send(encoding.GetBytes(message), WebSocketMessageType.Text, timeout);
        }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public void send(byte[] data)
        {
            send(data, WebSocketMessageType.Binary, -1);
        }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public void send(byte[] data, IDictionary<string, object> options)
        {
            int timeout;
            Encoding encoding;
            parseSendReceiveOptions(options, out timeout, out encoding);

            // The parsed encoding has no effect on binary data; only the timeout is used.
            send(data, WebSocketMessageType.Binary, timeout);
        }

        private void send(byte[] data, WebSocketMessageType messageType, int timeout)
        {
            // Captured before the try so the catch can tell plugin cancellation apart from a
            // timeout or a socket error.
            var cancellationToken = Plugin.CancellationToken;

            try
            {
                // The whole array goes as a single message, with endOfMessage set to true.
                var buffer = new ArraySegment<byte>(data);
                using (var source = new TimeoutTokenSource(timeout, cancellationToken))
                    _socket.SendAsync(buffer, messageType, true, source.Token).WaitAndDiscardAggregateExceptions(source);
            }
            catch (Exception ex)
            {
                // Pass cancellation through unchanged
                if (cancellationToken.IsCancellationRequested)
                    throw;
                // Timeouts, socket errors and sending before connect all reach the script as a
                // JavaScriptException carrying the message.
                throw CreateJavaScriptException(ex);
            }
        }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public object receive()
        {
            return receive(-1, Encoding.UTF8);
        }

        [Obfuscation(Feature = "renaming", Exclude = true)]
        public object receive(IDictionary<string, object> options)
        {
            int timeout;
            Encoding encoding;
            parseSendReceiveOptions(options, out timeout, out encoding);

            return receive(timeout, encoding);
        }

        private object receive(int timeout, Encoding encoding)
        {
            var cancellationToken = Plugin.CancellationToken;
            try
            {
                using (var source = new TimeoutTokenSource(timeout, cancellationToken))
                {
                    var task = receiveAsync(encoding, source.Token);
                    task.WaitAndDiscardAggregateExceptions(source);
                    // Result is read only after the wait has completed, so this does not block
                    // again.
                    return task.Result;
                }
            }
            catch (Exception ex)
            {
                // Pass cancellation through unchanged
                if (cancellationToken.IsCancellationRequested)
                    throw;
                throw CreateJavaScriptException(ex);
            }
        }

        private async Task<object> receiveAsync(Encoding encoding, CancellationToken cancellationToken)
        {
            // If a previous receive timed out, its read is still running and is awaited here, so a
            // message arriving late is not lost; a reused read keeps the encoding it was started
            // with.
            if (_currentReceiveTask == null)
                _currentReceiveTask = receiveTask(encoding, cancellationToken);

            // WithCancellation lets this wait end on timeout while the read keeps going; the field
            // is cleared only after a result arrives.
            var result = await _currentReceiveTask.WithCancellation(cancellationToken);
            _currentReceiveTask = null;
            return result;
        }

        private async Task<object> receiveTask(Encoding encoding, CancellationToken cancellationToken)
        {
            // Reads in 8192-byte chunks until EndOfMessage, e.g. a 20000-byte message takes three
            // reads of 8192, 8192 and 3616 bytes.
            var buffer = new ArraySegment<byte>(new byte[8192]);

            using (var ms = new MemoryStream())
            {
                WebSocketReceiveResult result = null;
                do
                {
                    // Ignore cancellationToken to prevent closing of socket
                    // when receive is cancelled. Requesting close to web socket
                    // while waiting response will cause exception.
                    result = await _socket.ReceiveAsync(buffer, CancellationToken.None);
                    ms.Write(buffer.Array, buffer.Offset, result.Count);
                } while (!result.EndOfMessage);

                ms.Seek(0, SeekOrigin.Begin);

                // The type is taken from the last chunk read.
                switch (result.MessageType)
                {
                    case WebSocketMessageType.Text:
                        using (var reader = new StreamReader(ms, encoding))
                            return reader.ReadToEnd();
                    case WebSocketMessageType.Binary:
                        return ms.ToArray();
                    case WebSocketMessageType.Close:
                        // Indicates closed to JavaScript
                        return null;
                    default:
                        return null;
                }
            }
        }

        private JavaScriptException CreateJavaScriptException(Exception exception)
        {
            // The error is a plain object on JSDefaultEngine.Engine whose only property is
            // message, so a script catch sees e.message.
            var error = new ObjectInstance(JSDefaultEngine.Engine)
            {
                Extensible = true,
            };
            error.Put("message", exception.Message, false);

            return new JavaScriptException(error);
        }

        private void Dispose()
        {
            // A pending read belongs to the old socket and must not be resumed by a later
            // connection.
            _currentReceiveTask = null;

            if (_socket != null)
            {
                // We dont care if it operation fails (can be already in error state).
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

        /// <summary>
        /// Unknown keys are ignored, and a null options object leaves the defaults.
        /// </summary>
        private void parseConnectOptions(IDictionary<string, object> options, out int timeout, out Array subprotocols)
        {
            // defaults
            subprotocols = null;
            timeout = -1;

            if (options != null)
            {
                foreach (var option in options)
                {
                    switch (option.Key)
                    {
                        case "timeout":
                            // JS numbers are rounded to int, e.g. 1500.7 becomes 1501; a
                            // non-numeric value throws here, outside connect's try, so it is not
                            // wrapped as a JavaScriptException.
                            timeout = Convert.ToInt32(option.Value);
                            if (timeout == 0)       // 0 = without timeout
                                timeout = -1;
                            break;
                        case "subprotocols":
                            // A value that is not an array yields null, so no subprotocols are
                            // added.
                            subprotocols = option.Value as Array;
                            break;
                    }
                }
            }
        }

        private void parseSendReceiveOptions(IDictionary<string, object> options, out int timeout, out Encoding encoding)
        {
            // defaults
            encoding = Encoding.UTF8;
            timeout = -1;

            if (options != null)
            {
                foreach (var option in options)
                {
                    switch (option.Key)
                    {
                        case "timeout":
                            timeout = Convert.ToInt32(option.Value);
                            if (timeout == 0)       // 0 = without timeout
                                timeout = -1;
                            break;
                        case "encoding":
                            if(option.Value == null)
                                encoding = null;    // user may pass null
                            else
                                encoding = Encoding.GetEncoding((string)option.Value);
                            break;
                    }
                }
            }
        }
    }
}
