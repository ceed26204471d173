/*
 * Encrypts and decrypts strings with AES, producing and accepting Base64 text, using a key decoded
 * from a fixed Base64 string. Encrypt puts the IV at the front of the output and the ciphertext
 * after it. Decrypt reads that many bytes back as the IV and decrypts the rest, so both sides rely
 * on the same key and the same Aes defaults.
 */
using System;
using System.IO;
using System.Security.Cryptography;

internal static class AesCrypto
{
    public static String Encrypt(String text)
    {
        var key = Convert.FromBase64String("BASE64_ENCRYPTION_KEY_PLACEHOLDER");

        return AesCrypto.Encrypt(text, key);
    }
    public static String Decrypt(String encrypted)
    {
        var key = Convert.FromBase64String("BASE64_ENCRYPTION_KEY_PLACEHOLDER");

        return AesCrypto.Decrypt(encrypted, key);
    }
    private static String Encrypt(String text, Byte[] key)
    {
        using (var aes = Aes.Create())
        {
            // Aes.Create generates a fresh random IV for each instance, so the same text encrypts
            // differently on each call.
            var iv = aes.IV;

            using (var output = new MemoryStream())
            {
                output.Write(iv, 0, iv.Length);

                // The writer and CryptoStream are disposed before ToArray so the final padded
                // block is flushed into output; reading earlier would drop the last bytes.
                using (CryptoStream cs = new CryptoStream(output, aes.CreateEncryptor(key, aes.IV), CryptoStreamMode.Write))
                    using (StreamWriter sw = new StreamWriter(cs))
                    {
                        sw.Write(text);
                    }

                var bytes = output.ToArray();
                return Convert.ToBase64String(bytes, 0, bytes.Length);
            }
        }
    }
    private static String Decrypt(String encrypted, Byte[] key)
    {
        var data = Convert.FromBase64String(encrypted);

        using (var aes = Aes.Create())
        {
            using (MemoryStream ms = new MemoryStream(data))
            {
                var iv = new Byte[aes.IV.Length];
                // Reads the IV length (16 bytes for AES) from the front, leaving the stream
                // positioned at the ciphertext.
                ms.Read(iv, 0, aes.IV.Length);

                using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(key, iv), CryptoStreamMode.Read))
                    using (StreamReader sr = new StreamReader(cs))
                    {
                        return sr.ReadToEnd();
                    }
            }
        }
    }
}
