/*
 * Encrypts and decrypts text with AES in CBC mode and PKCS7 padding, using the MD5 hash of a UTF-8
 * device key as the 16-byte AES-128 key. Ciphertext and IV travel as Base64 strings. DecryptData
 * takes both values in, and EncryptData creates a fresh IV and returns it next to the ciphertext.
 * A value encrypted here decrypts only when the same device key and the returned IV are passed
 * back to DecryptData.
 */
namespace AlveMex.Communication
{
    using System;
    using System.IO;
    using System.Net.Http;
    using System.Security.Cryptography;
    using System.Text;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    internal static class EwelinkCrypto
    {
        public static string DecryptData(string data, string deviceKey, string iv)
        {
            byte[] keyBytes, dataBytes, ivBytes;
            using (var md5 = MD5.Create())
            {
                // MD5 always yields 16 bytes, so any key length, even an empty one, produces a
                // valid AES-128 key.
                keyBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(deviceKey));
            }
            dataBytes = Convert.FromBase64String(data);
            // The IV must decode to exactly 16 bytes, or assigning it to aesAlg.IV below throws.
            ivBytes = Convert.FromBase64String(iv);

            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Mode = CipherMode.CBC;
                aesAlg.Padding = PaddingMode.PKCS7;
                aesAlg.Key = keyBytes;
                aesAlg.IV = ivBytes;

                var decrypt = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);
                using (var memoryStream = new MemoryStream(dataBytes))
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, decrypt, CryptoStreamMode.Read))
                    {
                        using (var sr = new StreamReader(cryptoStream))
                        {
                            // A wrong key or IV normally shows up here as a CryptographicException
                            // from bad padding while the stream is read.
                            return sr.ReadToEnd();
                        }
                    }
                }
            }
        }

        public static void EncryptData(string data, string deviceKey, out string encryptedData, out string iv)
        {
            byte[] keyBytes, encryptedBytes, ivBytes;
            using (var md5 = MD5.Create())
            {
                keyBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(deviceKey));
            }

            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Mode = CipherMode.CBC;
                aesAlg.Padding = PaddingMode.PKCS7;
                aesAlg.Key = keyBytes;
                // The IV is the random one Aes.Create generated, so each call yields a different
                // ciphertext for the same text.
                ivBytes = aesAlg.IV;

                var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
                using (var memoryStream = new MemoryStream())
                {
                    using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        using (var sw = new StreamWriter(cryptoStream))
                        {
                            sw.Write(data);
                        }
                        // Read only after the writer's using block ends, because disposing it
                        // flushes the CryptoStream's final padded block into memoryStream.
                        encryptedBytes = memoryStream.ToArray();
                    }
                }
            }

            encryptedData = Convert.ToBase64String(encryptedBytes, 0, encryptedBytes.Length);
            iv = Convert.ToBase64String(ivBytes, 0, ivBytes.Length);
        }
    }
}
