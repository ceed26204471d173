/*
 * Wraps a TcpClient connection: Connect opens it under a time limit and a cancellation token, and
 * Close tears it down and resets both fields so a new Connect can follow. Both stream properties
 * return the same NetworkStream, which stays null until Connect succeeds.
 */
namespace AlveMex.Communication
{
    using System;
    using System.Net.Sockets;
    using System.Threading;
    using System.Threading.Tasks;

    internal class StreamSocket
    {
        private const int Timeout = 10000;
        private TcpClient _socket;
        private NetworkStream _inputStream;

        public async Task Connect(string host, int port, CancellationToken cancellationToken)
        {
            _socket = new TcpClient();

            // Cancelling the token during the connect calls Close, which disposes the client and
            // ends the pending connect; the registration is removed once Connect returns.
            using (cancellationToken.Register(Close))
            {
                try
                {
                    await _socket.ConnectAsync(host, port).TimeoutAfter(Timeout);
                    _inputStream = _socket.GetStream();
                }
                catch (Exception e)
                {
                    // On timeout or any other failure, the client and stream are released before
                    // the exception is passed on.
                    Close();
                    throw e;
                }
            }
        }

        public void Close()
        {
            if (_inputStream != null)
            {
                try
                {
                    _inputStream.Dispose();
                }
                catch
                {
                    // Ignored
                }

                _inputStream = null;
            }

            if (_socket != null)
            {
                try
                {
                    _socket.Dispose();
                }
                catch
                {
                    // Ignored
                }
                _socket = null;
            }
        }

        public NetworkStream InputStream => _inputStream;
        public NetworkStream OutputStream => _inputStream;
        public bool IsConnected => (_socket != null && _socket.Connected);
    }
}
