/*
 * Generates PKCE values: a 128-character random code verifier and its S256 code challenge, which
 * is the base64url-encoded SHA-256 hash of the verifier without padding.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace AlveMex.Cryptography
{
    static class Pkce
    {
        public static string GenerateCodeVerifier()
        {
            char[] ch = new char[128];
            using (var random = RandomNumberGenerator.Create())
            {
                var bytes = new byte[4];
                for (int i = 0; i < ch.Length; i++)
                {
                    var stringChars = "abcdefghijklmnopqrstuvwxyz123456789";
                    random.GetBytes(bytes);
                    // Four random bytes form a uint, taken modulo 35 to pick one of the listed
                    // characters.
                    ch[i] = stringChars[(int)(BitConverter.ToUInt32(bytes, 0) % (uint)stringChars.Length)];
                }
            }
            return new string(ch);
        }

        public static string GenerateCodeChallenge(string codeVerifier)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                // Swaps + for - and / for _, then strips trailing =; the 32-byte hash gives 44
                // base64 characters, 43 after trimming.
                return Regex.Replace(
                    Regex.Replace(
                        Regex.Replace(Convert.ToBase64String(sha256.ComputeHash(Encoding.UTF8.GetBytes(codeVerifier))),
                            "\\+", "-"), "\\/", "_"), "=+$", "");
            }
        }

    }
}
