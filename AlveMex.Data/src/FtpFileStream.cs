/*
 * Pairs a stream with a file time held as a long.
 */
using System.IO;

namespace AlveMex.Data
{
    public class FtpFileStream
    {
        public Stream Stream { get; set; }

        public long FileTimeUtc { get; set; }
    }
}
