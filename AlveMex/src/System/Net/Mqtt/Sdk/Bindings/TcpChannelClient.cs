/*
 * Wraps a TcpClient as a byte channel, optionally upgraded to TLS after connecting. ConnectAsync
 * must run before InputStream or OutputStream is read, because the stream is created there; both
 * return the same stream, so reads and writes share one connection. Dispose releases the stream,
 * then the socket.
 */
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace System.Net.Mqtt.Sdk.Bindings
{
	internal class TcpChannelClient : IDisposable
	{
		private bool _secure;
		private TcpClient _backingTcpClient;
		private Stream _stream;

		public int Available {
			get {
				return _backingTcpClient.Available;
			}
		}

		public bool Connected {
			get {
				return _backingTcpClient.Connected;
			}
		}

		public int ReceiveBufferSize {
			get {
				return _backingTcpClient.ReceiveBufferSize;
			}
			set {
				_backingTcpClient.ReceiveBufferSize = value;
			}
		}

		public int SendBufferSize {
			get {
				return _backingTcpClient.SendBufferSize;
			}
			set {
				_backingTcpClient.SendBufferSize = value;
			}
		}

		public Stream InputStream {
			get {
				return _stream;
			}
		}

		public Stream OutputStream {
			get {
				return _stream;
			}
		}

		public TcpChannelClient(bool secure)
			: this(8192, secure)
		{
		}

		/// <summary>
		/// Both socket buffers get the same size, 8192 bytes through the other constructor.
		/// </summary>
		public TcpChannelClient(int bufferSize, bool secure)
		{
			_secure = secure;
			_backingTcpClient = new TcpClient();
			_backingTcpClient.ReceiveBufferSize = bufferSize;
			_backingTcpClient.SendBufferSize = bufferSize;
		}

		public async Task ConnectAsync(string address, int port)
		{
			await _backingTcpClient.ConnectAsync(address, port);
			_stream = _backingTcpClient.GetStream();
			if (_secure) {
				// The inner network stream stays open when the TLS stream is disposed; disposing
				// the TcpClient closes the socket.
				var secureStream = new SslStream(_stream, true, (sender, cert, chain, sslPolicy) => ServerValidationCallback(sender, cert, chain, sslPolicy));
				// The connect address is the host name checked against the certificate; only TLS
				// 1.2 is offered, with no client certificates or revocation check.
				await secureStream.AuthenticateAsClientAsync(address, null, SslProtocols.Tls12, false);
				_stream = secureStream;
			}
		}

		private bool ServerValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			return sslPolicyErrors == SslPolicyErrors.None;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		~TcpChannelClient()
		{
			Dispose(false);
		}

		private void Dispose(bool disposing)
		{
			// Close errors are swallowed and fields nulled, so a second Dispose does nothing; the
			// finalizer path touches no managed objects.
			if (disposing) {
				if (_stream != null) {
					try {
						_stream.Dispose();
					} catch {
					}
					_stream = null;
				}

				if (_backingTcpClient != null) {
					try {
						_backingTcpClient.Dispose();
					} catch {
					}
					_backingTcpClient = null;
				}
			}
		}
	}
}
