/*
 * Encrypts and decrypts strings with AES under the key built from the KeyID constant, using base64
 * text at both ends. The encrypted form is the random IV followed by the ciphertext, and
 * decryption splits it the same way. This means each encryption of the same message gives
 * different output, but DecryptString still reverses it.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace AlveMex.Cryptography
{
	internal static class Crypto
	{
		private const string KeyID = "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA=";

		public static string EncryptString(string message)
		{
			byte[] key = Convert.FromBase64String(KeyID);
			return EncryptString(message, key);
		}

		public static string DecryptString(string message)
		{
			byte[] key = Convert.FromBase64String(KeyID);
			return DecryptString(message, key);
		}

		private static string EncryptString(string message, byte[] key)
		{
			using (Aes aesAlg = Aes.Create())
			{
				// Aes.Create generates a fresh random IV for each call, and the encryptor below
				// uses that same IV.
				byte[] iv = aesAlg.IV;

				using (MemoryStream memoryStream = new MemoryStream())
				{
					// Prepend the IV
					memoryStream.Write(iv, 0, iv.Length);
					// The memory stream is not disposed here when the crypto stream closes. Its
					// buffer stays readable, so ToArray below gets the final padded block.
					using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aesAlg.CreateEncryptor(key, aesAlg.IV),
					  CryptoStreamMode.Write))
					{
						// The StreamWriter must be disposed before ToArray so the final block is
						// flushed and padded.
						using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
						{
							streamWriter.Write(message);
						}
					}
					byte[] array = memoryStream.ToArray();
					return Convert.ToBase64String(array, 0, array.Length);
				}
			}
		}

		private static string DecryptString(string encryptedValue, byte[] key)
		{
			byte[] fullCipher = Convert.FromBase64String(encryptedValue);

			using (Aes aesAlg = Aes.Create())
			{
				using (MemoryStream memoryStream = new MemoryStream(fullCipher))
				{
					// The IV length comes from the algorithm, so it matches the prefix that
					// EncryptString writes.
					byte[] iv = new byte[aesAlg.IV.Length];
					memoryStream.Read(iv, 0, aesAlg.IV.Length);
					// The decryptor reads from the stream's current position, just past the IV.
					using (CryptoStream cryptoStream = new CryptoStream(memoryStream, aesAlg.CreateDecryptor(key, iv),
					  CryptoStreamMode.Read))
					{
						using (StreamReader streamReader = new StreamReader(cryptoStream))
						{
							return streamReader.ReadToEnd();
						}
					}
				}
			}
		}
	}
}
