/*
 * Encrypts and decrypts strings with AES in CBC mode with PKCS7 padding. The key is the MD5 hash
 * of a passphrase. Encrypt returns the Base64 ciphertext and the Base64 of the IV that Aes.Create
 * generated. Decrypt needs both of those back, plus the same passphrase, to recover the text.
 */
using System;
using System.Security.Cryptography;
using System.Text;

internal static class CryptoHelper
{
	public static string Decrypt(string message, string key, string iv)
	{
		byte[] keyArray;
		using (var hashmd5 = MD5.Create())
		{
			// MD5 always yields 16 bytes, so the key is AES-128 whatever the passphrase length.
			keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
		}

		var toEncryptArray = Convert.FromBase64String(message);
		var ivArray = Convert.FromBase64String(iv);

		using (Aes rDel = Aes.Create())
		{
			rDel.Mode = CipherMode.CBC;
			rDel.Padding = PaddingMode.PKCS7;
			rDel.Key = keyArray;
			rDel.IV = ivArray;

			ICryptoTransform cTransform = rDel.CreateDecryptor(rDel.Key, rDel.IV);

			using (var ms = new System.IO.MemoryStream(toEncryptArray))
			{
				using (var cs = new System.Security.Cryptography.CryptoStream(ms, cTransform, CryptoStreamMode.Read))
				{
					using (var sr = new System.IO.StreamReader(cs))
					{
						// StreamReader decodes the plaintext as UTF-8 by default, matching the
						// StreamWriter in Encrypt.
						return sr.ReadToEnd();
					}
				}
			}
		}
	}
	public static void Encrypt(string message, string key, out string durl, out string valu)
	{
		byte[] keyArray;
		using (var hashmd5 = MD5.Create())
		{
			keyArray = hashmd5.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
		}

		var rDel = Aes.Create();
		try
		{
			rDel.Mode = CipherMode.CBC;
			rDel.Padding = PaddingMode.PKCS7;
			rDel.Key = keyArray;
			// Reading IV here captures the random IV generated by Aes.Create; it is returned
			// Base64-encoded as valu, and Decrypt needs it back.
			byte[] ivArray = rDel.IV;

			ICryptoTransform cTransform = rDel.CreateEncryptor(rDel.Key, rDel.IV);

			using (var ms = new System.IO.MemoryStream())
			{
				using (var cs = new System.Security.Cryptography.CryptoStream(ms, cTransform, CryptoStreamMode.Write))
				{
					using (var sw = new System.IO.StreamWriter(cs))
					{
						sw.Write(message);
					}

					// The StreamWriter's using block has already closed, which flushes the
					// CryptoStream's final padded block into ms. MemoryStream.ToArray still works
					// after ms has been closed by that disposal.
					var retByteArray = ms.ToArray();
					durl = Convert.ToBase64String(retByteArray, 0, retByteArray.Length);
					valu = Convert.ToBase64String(ivArray, 0, ivArray.Length);
				}
			}
		}
		finally
		{
			rDel?.Dispose();
		}
	}
}
