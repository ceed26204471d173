/*
 * Encrypts and decrypts strings with AES, using a fixed key decoded from base64 on every call.
 * Encryption writes a random IV followed by the ciphertext of the UTF-8 text and base64-encodes
 * the whole buffer. Decryption decodes that buffer, reads the IV back from its start and decrypts
 * the rest.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace AlveMex.Cryptography
{
    static class Crypto
    {
        private const string KeyID = "REPLACE_WITH_BASE64_AES_KEY";

        public static string EncryptString(string message)
        {
            var key = Convert.FromBase64String(KeyID);
            return EncryptString(message, key);
        }

        public static string DecryptString(string message)
        {
            var key = Convert.FromBase64String(KeyID);
            return DecryptString(message, key);
        }

        private static string EncryptString(string message, byte[] key)
        {
            using (var aesAlg = Aes.Create())
            {
                // Aes.Create supplies a random IV, so encrypting the same message twice gives
                // different output.
                byte[] iv = aesAlg.IV;
                using (var ms = new MemoryStream())
                {
                    // The IV goes straight into ms, not through the CryptoStream, so it sits
                    // unencrypted ahead of the ciphertext.
                    ms.Write(iv, 0, iv.Length);
                    using (var csEncrypt = new CryptoStream(ms, aesAlg.CreateEncryptor(key, aesAlg.IV), CryptoStreamMode.Write))
                    {
                        using (var swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(message);
                        }
                    }

                    // Read only after the CryptoStream is disposed, since disposal writes the
                    // final padded block.
                    var encrypted = ms.ToArray();
                    return Convert.ToBase64String(encrypted, 0, encrypted.Length);
                }
            }
        }

        private static string DecryptString(string encryptedValue, byte[] key)
        {
            byte[] cipher = Convert.FromBase64String(encryptedValue);

            using (var aesAlg = Aes.Create())
            {
                using (var ms = new MemoryStream(cipher))
                {
                    // The IV length comes from the algorithm's block size, matching the prefix
                    // EncryptString wrote.
                    var iv = new byte[aesAlg.IV.Length];
                    ms.Read(iv, 0, aesAlg.IV.Length);

                    using (var cs = new CryptoStream(ms, aesAlg.CreateDecryptor(key, iv), CryptoStreamMode.Read))
                    {
                        using (var reader = new StreamReader(cs))
                        {
                            return reader.ReadToEnd();
                        }
                    }
                }
            }
        }
    }
}
