/*
 * Pulls one JPEG frame out of a camera's MJPEG byte stream. ReadMjpegImageAsync reads a 200-byte
 * prefix, finds the JPEG start marker and parses any Content-Length header in the text before it.
 * With a length it reads exactly the rest of the frame. Without one it falls back to
 * ReadFrameAlternate, which reads byte by byte on a worker thread until the end marker. The
 * returned array starts at the start marker, with the header bytes dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

namespace AlveMex.Communication
{
    static class MjpegDecoder
    {
        /// <summary>
        /// The two-byte start-of-image sequence searched for in the prefix. The const fields it
        /// uses are compile-time constants, so declaring them below does not leave this array with
        /// zero bytes.
        /// </summary>
        private static readonly byte[] JpegHeader = new byte[] { JpegMarker, JpegStart };
        private const byte JpegMarker = 0xFF;
        private const byte JpegStart = 0xD8;
        private const byte JpegEnd = 0xD9;

        /// <summary>
        /// Matches a header such as "Content-Length: 5120" in any letter case, allowing at most one
        /// whitespace character after the colon.
        /// </summary>
        private static readonly Regex _contRegex = new Regex(@"Content-Length:\s?(?<length>[0-9]+)", RegexOptions.IgnoreCase);

        /// <summary>
        /// Returns -1 when there is no match, because the empty group value fails TryParse. It also
        /// returns -1 when the digits overflow an int.
        /// </summary>
        private static int GetContentLength(string headerSection)
        {
            int result = -1;
            if (int.TryParse(_contRegex.Match(headerSection).Groups["length"].Value, out result))
            {
                return result;
            }
            return -1;
        }

        /// <summary>
        /// Collects bytes until more than two have been read and the last two are 0xFF 0xD9. End of
        /// stream raises IOException. Cancellation is checked only between bytes, not while
        /// ReadByte is blocked.
        /// </summary>
        private static byte[] ReadFrameAlternate(this Stream stream, CancellationToken cancellationToken)
        {
            var data = new List<byte>();
            do
            {
                cancellationToken.ThrowIfCancellationRequested();
                int b = stream.ReadByte();
                if (b == -1)
                {
                    throw new IOException();
                }
                data.Add((byte)b);
            } while (data.Count <= 2 || (data[data.Count - 2] != JpegMarker || data[data.Count - 1] != JpegEnd));

            return data.ToArray();
        }

        public static async Task<byte[]> ReadMjpegImageAsync(this CameraStream cameraStream, CancellationToken cancellationToken)
        {
            var stream = cameraStream.Stream;

            // The header text and the start marker must both fall inside this first read, or the
            // frame cannot be located.
            byte[] initialBytes = await StreamExtensions.ReadBytes(stream, 200, cancellationToken).WithCancellation(cancellationToken);

            int imageStart = initialBytes.IndexOf(JpegHeader);
            if (imageStart == -1)
            {
                throw new Exception("Failed to find JPEG header");
            }

            // Only the bytes before the marker are decoded and searched for Content-Length.
            int contentLength = GetContentLength(Encoding.UTF8.GetString(initialBytes, 0, imageStart));

            // Example: with 200 bytes read and the marker at offset 60, 140 image bytes are
            // already in hand, so a Content-Length of 5000 asks for 4860 more.
            int numImageBytesRead = initialBytes.Length - imageStart;

            byte[] remainingBytes;

            if (contentLength != -1)
            {
                remainingBytes = await StreamExtensions.ReadBytes(stream, contentLength - numImageBytesRead, cancellationToken).WithCancellation(cancellationToken);
            }
            else
            {
                // The synchronous scan runs on the thread pool so the awaiting caller is not
                // blocked. In this branch the image ends exactly at the end marker.
                remainingBytes = await Task.Run(() => ReadFrameAlternate(stream, cancellationToken)).WithCancellation(cancellationToken);
            }

            // Joins the image part of the prefix with the remaining bytes.
            byte[] imageBytes = new byte[numImageBytesRead + remainingBytes.Length];
            Array.Copy(initialBytes, imageStart, imageBytes, 0, numImageBytesRead);
            Array.Copy(remainingBytes, 0, imageBytes, numImageBytesRead, remainingBytes.Length);

            return imageBytes;
        }
    }
}
