using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex
{
	internal static class StreamExtensions
	{
		/// <summary>
		/// Loops because a single read may return fewer bytes than asked for. End of stream before
		/// count bytes throws IOException. Cancellation seen between reads also ends in
		/// IOException. A count of 0 throws, because a zero-length read returns 0.
		/// </summary>
		public static async Task<byte[]> ReadBytes(this Stream stream, int count, CancellationToken cancellationToken)
		{
			var buffer = new byte[count];
			int bytesReadTotal = 0;

			while (!cancellationToken.IsCancellationRequested)
			{
				var bytesRead = await stream.ReadAsyncFix(buffer, bytesReadTotal, count - bytesReadTotal, cancellationToken);
				if (bytesRead == 0)
				{
					throw new IOException();
				}

				bytesReadTotal += bytesRead;
				if (bytesReadTotal == count)
				{
					return buffer;
				}
			}

			throw new IOException();
		}


		public static Task<string[]> ReadMessages(this Stream stream, string separator, CancellationToken cancellationToken)
		{
			return stream.ReadMessages(new string[] { separator }, cancellationToken);
		}

		public static async Task<string[]> ReadMessages(this Stream stream, String[] separator, CancellationToken cancellationToken)
		{
			var message = await stream.ReadMessage(separator, cancellationToken);
            // Splits on every separator and drops empty entries, so a trailing separator leaves no
            // empty last element.
            return message?.Split(separator, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// Reads 1024-byte chunks until the accumulated text ends with one of the separators. A
		/// separator followed by more bytes in the same read does not end the loop.
		/// </summary>
		private static async Task<string> ReadMessage(this Stream stream, string[] separator, CancellationToken cancellationToken)
		{
			// An empty separator list could never match, so the loop would never end.
			if (separator.Length == 0)
				throw new InvalidOperationException();

			var buffer = new byte[1024];
			var decoder = Encoding.UTF8.GetDecoder();
			var chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
			StringBuilder messageBuilder = new StringBuilder();

			var message = string.Empty;

			while (true)
			{
				cancellationToken.ThrowIfCancellationRequested();

				var bytesRead = await stream.ReadAsyncFix(buffer, 0, buffer.Length, cancellationToken);
				if (bytesRead <= 0)
				{
					throw new IOException();
				}

				// The decoder keeps state between reads, so a multi-byte character split across two
				// reads decodes as one character.
				var s = new string(chars, 0, decoder.GetChars(buffer, 0, bytesRead, chars, 0));
				messageBuilder.Append(s);

				message = messageBuilder.ToString();

				foreach (var singleSeparator in separator)
				{
					if (message.EndsWith(singleSeparator))
					{
						return message;
					}
				}
			}
		}

		/// <summary>
		/// Stops once until appears anywhere in the text. Everything read so far is returned,
		/// including any text after the match.
		/// </summary>
		public static async Task<string> ReadUntilContains(this Stream stream, string until, CancellationToken cancellationToken)
		{
			var buffer = new byte[1024];
			var decoder = Encoding.UTF8.GetDecoder();
			var chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
			StringBuilder messageBuilder = new StringBuilder();

			string message = string.Empty;

			do
			{
				cancellationToken.ThrowIfCancellationRequested();

				var bytesRead = await stream.ReadAsyncFix(buffer, 0, buffer.Length, cancellationToken);
				if (bytesRead <= 0)
				{
					throw new IOException();
				}

				var s = new string(chars, 0, decoder.GetChars(buffer, 0, bytesRead, chars, 0));
				messageBuilder.Append(s);

				message = messageBuilder.ToString();
			}
			while (!message.Contains(until));

			return message;
		}

		/// <summary>
		/// Trailing whitespace is ignored. For example, "OK\r\n" satisfies until "OK".
		/// </summary>
		public static async Task<string> ReadUntil(this Stream stream, string until, CancellationToken cancellationToken)
		{
			var buffer = new byte[1024];
			var decoder = Encoding.UTF8.GetDecoder();
			var chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
			StringBuilder messageBuilder = new StringBuilder();

			string message = string.Empty;

			do
			{
				cancellationToken.ThrowIfCancellationRequested();

				var bytesRead = await stream.ReadAsyncFix(buffer, 0, buffer.Length, cancellationToken);
				if (bytesRead <= 0)
				{
					throw new IOException();
				}

				var s = new string(chars, 0, decoder.GetChars(buffer, 0, bytesRead, chars, 0));
				messageBuilder.Append(s);

				message = messageBuilder.ToString();
			}
			while (!message.TrimEnd().EndsWith(until));

			return message;
		}

		public static async Task WriteMessage(this Stream stream, string message, CancellationToken cancellationToken)
		{
			byte[] buffer = Encoding.UTF8.GetBytes(message);
			await stream.WriteAsync(buffer, 0, buffer.Length, cancellationToken);
			stream.Flush();
		}

		public static Task<int> ReadAsyncFix(this Stream stream, byte[] buffer, int offset, int count, CancellationToken cancellationToken)
		{
			return stream.ReadAsync(buffer, offset, count, cancellationToken).WithCancellation(cancellationToken);
		}
	}
}
