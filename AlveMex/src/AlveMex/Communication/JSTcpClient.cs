#if DESKTOP || ANDROID || IOS
#define WITH_TCP
#endif
#if WITH_TCP
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Jint.Native.Object;
using Jint.Runtime;
using System.Net.Sockets;
using System.Text;
#endif

namespace AlveMex.Communication
{
#if WITH_TCP
    class JSTcpClient : JSPluginDependentObject
    {
        TcpClient _socket;
        NetworkStream _inputStream;
        Task<object> _currentReceiveTask;
        
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude=true)]
        public int available
        {
            get
            {
                return _socket == null ? 0 : _socket.Available;
            }
        }

        [System.Reflection.Obfuscation(Feature = "renaming", Exclude=true)]
        public bool isConnected
        {
            get
            {
                return _socket != null && _socket.Connected;
            }
        }

        [System.Reflection.Obfuscation(Feature = "renaming", Exclude=true)]
        public void connect(string host, int port)
        {
            Connect(host, port, -1);
        }

        [System.Reflection.Obfuscation(Feature = "renaming", Exclude=true)]
        public void connect(string host, int port, IDictionary<string, object> options)
        {
            int timeout;
            parseConnectOptions(options, out timeout);

            Connect(host, port, timeout);           
        }

        void Connect(String host, int port, int timeout)
        {
            Dispose();

            _socket = new TcpClient();
            try
            {
                using (var tokenSource = new TimeoutTokenSource(timeout, this.Plugin.CancellationToken))
                {
                    _socket.ConnectAsync(host, port).WithCancellation(tokenSource.Token).WaitAndDiscardAggregateExceptions(tokenSource);
                }
                _inputStream = _socket.GetStream();
            }
            catch (Exception e)
            {
                Dispose();
                throw CreateJavaScriptException(e);
            }
        }

        [System.Reflection.Obfuscation(Feature = "renaming", Exclude=true)]
        public void close()
        {
            Dispose();
        }

        [System.Reflection.Obfuscation(Feature = "renaming", Exclude=true)]
        public void send(string message)
        {
            send(Encoding.UTF8.GetBytes(message), -1);
        }

        [System.Reflection.Obfuscation(Feature = "renaming", Exclude=true)]
        public void send(string message, IDictionary<string, object> options)
        {
            int timeout;
            Encoding encoding;
            parseSendReceiveOptions(options, out timeout, out encoding);

            send(encoding.GetBytes(message), timeout);
        }

        [System.Reflection.Obfuscation(Feature = "renaming", Exclude=true)]
        public void send(byte[] data)
        {
            send(data, -1);
        }

        [System.Reflection.Obfuscation(Feature = "renaming", Exclude=true)]
        public void send(byte[] data, IDictionary<string, object> options)
        {
            int timeout;
            Encoding encoding;
            parseSendReceiveOptions(options, out timeout, out encoding);

            send(data, timeout);
        }

        void send(byte[] data, int timeout)
        {
            sendAsync(data, timeout).WaitAndDiscardAggregateExceptions();
        }

        async Task sendAsync(byte[] data, int timeout)
        {
            var cancellationToken = this.Plugin.CancellationToken;
            try
            {
                EnsureConnected();

                _inputStream.WriteTimeout = timeout;
                await _inputStream.WriteAsync(data, 0, data.Length).WithCancellation(cancellationToken);
                await _inputStream.FlushAsync().WithCancellation(cancellationToken);
            }
            catch (Exception e)
            {
                if (cancellationToken.IsCancellationRequested)
                    throw;

                throw CreateJavaScriptException(e);
            }
        }

        [System.Reflection.Obfuscation(Feature = "renaming", Exclude=true)]
        public object receive()
        {
            return receive(-1, Encoding.UTF8);
        }

        [System.Reflection.Obfuscation(Feature = "renaming", Exclude=true)]
        public object receive(IDictionary<string, object> options)
        {
            int timeout;
            Encoding encoding;
            parseSendReceiveOptions(options, out timeout, out encoding);

            return receive(timeout, encoding);
        }

        object receive(int readTimeout, Encoding encoding)
        {
            var task = receiveAsync(readTimeout, encoding);
            task.WaitAndDiscardAggregateExceptions();
            return task.Result;
        }

        async Task<object> receiveAsync(int readTimeout, Encoding encoding)
        {
            if (_currentReceiveTask == null)
            {
                _currentReceiveTask = receiveTask(readTimeout, encoding);
            }

            var pending = _currentReceiveTask;
            if (readTimeout > 0 && await Task.WhenAny(pending, Task.Delay(readTimeout, this.Plugin.CancellationToken)) != pending && !this.Plugin.CancellationToken.IsCancellationRequested)
                throw CreateJavaScriptException(new TimeoutException());

            var result = await pending.WithCancellation(this.Plugin.CancellationToken);
            _currentReceiveTask = null;
            return result;
        }

        void EnsureConnected()
        {
            if (!isConnected)
                throw new Exception("TCPClient is not connected.");
        }

        async Task<object> receiveTask(int readTimeout, Encoding encoding)
        {
            var cancellationToken = this.Plugin.CancellationToken;
            try
            {
                EnsureConnected();

                try
                {
                    _inputStream.ReadTimeout = readTimeout;

                    var buffer = new byte[_socket.ReceiveBufferSize];
                    var read = await _inputStream.ReadAsync(buffer, 0, buffer.Length);
                    if (read > 0)
                    {
                        if (encoding != null)
                        {
                            return encoding.GetString(buffer, 0, read);
                        }
                        else
                        {
                            Array.Resize(ref buffer, read);
                            return buffer;
                        }
                    }
                    else
                    {
                        if (encoding != null)
                        {
                            return string.Empty;
                        }
                        else
                        {
                            return new byte[0];
                        }
                    }

                }
                catch (Exception e)
                {
                    var ex = e;
                    while (ex.InnerException != null)
                        ex = ex.InnerException;
                    
                    if (ex is SocketException && (ex as SocketException).SocketErrorCode == SocketError.TimedOut)
                    {
                        throw new TimeoutException();
                    }
                    else
                    {
                        throw e;
                    }                   
                }
            }
            catch (Exception e)
            {
                if (cancellationToken.IsCancellationRequested)
                    throw;

                throw CreateJavaScriptException(e);
            }
        }

        JavaScriptException CreateJavaScriptException(Exception exception)
        {
            var error = new ObjectInstance(JSDefaultEngine.Engine)
            {
                Extensible = true
            };

            error.Put("message", exception.Message, false);
            return new JavaScriptException(error);
        }

        void Dispose()
        {
            if (_currentReceiveTask != null)
            {
                _currentReceiveTask = null;
            }
            if (_inputStream != null)
            {
                try
                {
                    _inputStream.Dispose();
                }
                catch {}
                _inputStream = null;
            }
            if (_socket != null)
            {
                try
                {
                    _socket.Dispose();
                }
                catch {}
                _socket = null;
            }
        }

        void parseConnectOptions(IDictionary<string, object> options, out int timeout)
        {
            timeout = -1;
            if (options != null)
            {
                foreach (var o in options)
                {
                    switch (o.Key)
                    {
                        case "timeout":
                            timeout = Convert.ToInt32(o.Value);
                            if (timeout == 0)
                                timeout = -1;
                            break;
                    }
                }
            }
        }

        void parseSendReceiveOptions(IDictionary<string, object> options, out int timeout, out Encoding encoding)
        {
            encoding = Encoding.UTF8;
            timeout = -1;
            if (options != null)
            {
                foreach (var o in options)
                {
                    switch (o.Key)
                    {
                        case "timeout":
                            timeout = Convert.ToInt32(o.Value);
                            if (timeout == 0)
                                timeout = -1;
                            break;
                        case "encoding":
                            if (o.Value == null)
                            {
                                encoding = null;
                            }
                            else
                            {
                                encoding = Encoding.GetEncoding((string)o.Value);
                            }
                            break;
                    }
                }
            }
        }
    }
#endif
}
