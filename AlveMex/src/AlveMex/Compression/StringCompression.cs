using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace AlveMex.Compression
{

internal static class StringCompression
{
    /// <summary>
    /// Deflates UTF-8 text and returns it as Base64, so the result can be stored as a plain string.
    /// </summary>
    public static String CompressBase64(String text)
    {
        Byte[] bytes;

        using (var output = new MemoryStream())
        {
            // The deflate stream must be disposed before ToArray, otherwise its final block is not
            // yet written to the buffer.
            using (var deflate = new DeflateStream(output, CompressionMode.Compress))
                using (var input = new MemoryStream(Encoding.UTF8.GetBytes(text)))
                    input.CopyTo(deflate);

            bytes = output.ToArray();
        }
        return Convert.ToBase64String(bytes, 0, bytes.Length);
    }
    /// <summary>
    /// Expects the Base64 deflate output of CompressBase64; input that is not Base64 makes
    /// FromBase64String throw.
    /// </summary>
    public static String DecompressBase64(String compressed)
    {
        using (var input = new MemoryStream(Convert.FromBase64String(compressed)))
            using (var deflate = new DeflateStream(input, CompressionMode.Decompress))
                using (var output = new MemoryStream())
                {
                    deflate.CopyTo(output);

                    Byte[] bytes = output.ToArray();
                    return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                }
    }
}
}
