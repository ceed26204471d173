/*
 * String helpers for splitting device info, XML deserialization, deflate-plus-Base64 packing, JSON
 * sniffing, searching and formatting, hex hashes, and substituting AlveMex variable references in
 * request text. ReplaceAlveMexFlags and GetVariableReferences share one regex and one name-cutting
 * rule, and both ask DeviceService.Current to reject unknown names.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Serialization;
using AlveMex.Communication;
using Newtonsoft.Json.Linq;

namespace System
{
	internal static class StringExtensions1
	{
		/// <summary>
		/// Placeholder swapped whole for the requested value, before any $AlveMex references are
		/// resolved.
		/// </summary>
		private const string VALUE_FLAG = "ALVEMEX_VARIABLEVALUE";

		public static void ParseDeviceInfo(this string input, out string part1, out string part2, char separator = ':')
		{
			// Splits at the first separator: "cam:1:2" gives "cam" and "1:2"; without a separator,
			// part2 is null.
			int separatorIndex = input.IndexOf(separator);
			if (separatorIndex > -1) {
				part1 = input.Substring(0, separatorIndex);
				part2 = input.Substring(separatorIndex + 1);
				return;
			}

			part1 = input;
			part2 = null;
		}

		public static T DeserializeXml<T>(this string value)
		{
			var serializer = new XmlSerializer(typeof(T));
			using (var reader = new StringReader(value)) {
				return (T)serializer.Deserialize(reader);
			}
		}

		public static string CompressBase64(this string inputString)
		{
			byte[] compressed;
			using (var outStream = new MemoryStream()) {
				using (var deflateStream = new DeflateStream(outStream, CompressionMode.Compress))
				using (var inStream = new MemoryStream(Encoding.UTF8.GetBytes(inputString))) {
					// The deflate stream is closed before ToArray so its final block is flushed;
					// output is raw deflate with no zlib header, the form DecompressBase64 reads
					// back.
					inStream.CopyTo(deflateStream);
				}
				compressed = outStream.ToArray();
			}

			return Convert.ToBase64String(compressed, 0, compressed.Length);
		}

		public static async Task<string> DecompressBase64(this string commandXmlBase64String)
		{
			byte[] compressed = Convert.FromBase64String(commandXmlBase64String);
			using (var inStream = new MemoryStream(compressed))
			using (var bigStream = new DeflateStream(inStream, CompressionMode.Decompress))
			using (var bigStreamOut = new MemoryStream()) {
				await bigStream.CopyToAsync(bigStreamOut);
				byte[] bytes = bigStreamOut.ToArray();
				return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
			}
		}

		internal static JContainer ToJContainer(this string strInput)
		{
			strInput = strInput.Trim();
			// Only trimmed text wrapped in {} or [] is parsed; anything else, or a parse failure,
			// yields null.
			if ((strInput.StartsWith("{") && strInput.EndsWith("}")) || (strInput.StartsWith("[") && strInput.EndsWith("]"))) {
				try {
					return (JContainer)JToken.Parse(strInput);
				} catch {
					return null;
				}
			}

			return null;
		}

		internal static bool IsNumeric(this string value)
		{
			// Uses the current culture with the default number style, so exponents such as "1e5"
			// are rejected.
			return decimal.TryParse(value, out _);
		}

		internal static string[] FindAll(this string input, string pattern)
		{
			return Regex.Matches(input, pattern).Cast<Match>().Select(m => m.Value).ToArray();
		}

		internal static int[] IndexesOf(this string text, string value)
		{
			IList<int> indexes = new List<int>();
			int index = -1;
			// Searching restarts one past each hit, so matches overlap: "aaa" with "aa" gives [0,
			// 1].
			while ((index = text.IndexOf(value, index + 1)) != -1) {
				indexes.Add(index);
			}

			return indexes.ToArray();
		}

		internal static string AddSpacesBeforeCapitalLetters(this string text)
		{
			// For "HTTPServerName" the spaced text is "HTTP Server Name", which then becomes "Http
			// server name".
			string result = AddSpacesToSentence(text, true);
			if (result.Length == 0) {
				return result;
			}
			result = char.ToUpper(result[0]) + result.ToLower().Substring(1);
			return result;
		}

		internal static string AddSpacesToSentence(this string text, bool preserveAcronyms = true)
		{
			if (string.IsNullOrWhiteSpace(text)) {
				return string.Empty;
			}

			var newText = new StringBuilder(text.Length * 2);
			newText.Append(text[0]);
			for (int i = 1; i < text.Length; i++) {
				if (char.IsUpper(text[i])) {
					// A space goes before a capital that follows any character other than a space
					// or capital, or before the last capital of an acronym when a non-capital
					// follows it.
					if ((text[i - 1] != ' ' && !char.IsUpper(text[i - 1])) ||
						(preserveAcronyms && char.IsUpper(text[i - 1]) && i < text.Length - 1 && !char.IsUpper(text[i + 1]))) {
						newText.Append(' ');
					}
				}
				newText.Append(text[i]);
			}

			return newText.ToString();
		}

		internal static string CalculateSha1Hash(this string input)
		{
			return CalculateSha1Hash(SHA1.Create(), input);
		}

		internal static string CalculateMD5Hash(this string input)
		{
			// The shared helper hashes with whatever algorithm it is given, so this returns a
			// 32-character MD5 hex string.
			return CalculateSha1Hash(MD5.Create(), input);
		}

		internal static string CalculateSha1Hash(HashAlgorithm hashAlgorithm, string input)
		{
			byte[] inputBytes = Encoding.UTF8.GetBytes(input);
			// Input is hashed as UTF-8 and each byte printed as two hex digits, then lowered,
			// giving 40 characters for SHA-1.
			byte[] hash = hashAlgorithm.ComputeHash(inputBytes);
			var sb = new StringBuilder();
			for (int i = 0; i < hash.Length; i++) {
				sb.Append(hash[i].ToString("X2"));
			}

			return sb.ToString().ToLower();
		}

		public static string ReplaceAlveMexFlags(this string httpString, string variableName = null, string requestedValue = null)
		{
			if (!string.IsNullOrEmpty(httpString)) {
				if (requestedValue == null) {
					requestedValue = string.Empty;
				}

				// The flag is replaced first, so a requested value that itself contains $AlveMex
				// references is resolved as well.
				if (httpString.Contains(VALUE_FLAG)) {
					httpString = httpString.Replace(VALUE_FLAG, requestedValue);
				}

				if (httpString.Contains("$AlveMex.")) {
					// The lazy pattern ends at the first ".Value" or ".RequestedValue" after the
					// prefix, so a dotted reference such as "$AlveMex.A.B.Value" gives the name
					// "A.B".
					foreach (string reference in FindAll(httpString, "[$]AlveMex[.].*?[.](Value|RequestedValue)")) {
						string name, value;
						if (reference.EndsWith(".RequestedValue")) {
							// "$AlveMex." is 9 chars and ".RequestedValue" 15, so 24 are cut;
							// only variableName gets requestedValue, others get empty.
							name = reference.Substring(9, reference.Length - 24);
							value = name == variableName ? requestedValue : string.Empty;
						} else if (reference.EndsWith(".Value")) {
							// ".Value" is 6 chars: "$AlveMex.Lamp.Value" (19) gives "Lamp".
							name = reference.Substring(9, reference.Length - 15);
							value = DeviceService.Current.GetVariableValue(name);
						} else {
							throw new Exception(string.Format("Invalid variable property '{0}'", reference));
						}

						// Validation comes after the value lookup; an unknown name throws, and no
						// partly replaced string is returned.
						if (!DeviceService.Current.IsValidVariable(name)) {
							throw new Exception(string.Format("Invalid variable name '{0}'", name));
						}

						// Replace rewrites every occurrence, so a repeated reference is fully
						// handled on its first match.
						httpString = httpString.Replace(reference, value);
					}
				}
			}

			return httpString;
		}

		public static string[] GetVariableReferences(this string httpString)
		{
			var names = new List<string>();
			// Same parsing and validation as ReplaceAlveMexFlags, but only names are collected,
			// each once.
			if (!string.IsNullOrEmpty(httpString) && httpString.Contains("$AlveMex.")) {
				foreach (string reference in FindAll(httpString, "[$]AlveMex[.].*?[.](Value|RequestedValue)")) {
					string name;
					if (reference.EndsWith(".RequestedValue")) {
						name = reference.Substring(9, reference.Length - 24);
					} else if (reference.EndsWith(".Value")) {
						name = reference.Substring(9, reference.Length - 15);
					} else {
						throw new Exception(string.Format("Invalid variable property '{0}'", reference));
					}

					if (!DeviceService.Current.IsValidVariable(name)) {
						throw new Exception(string.Format("Invalid variable name '{0}'", name));
					}

					names.Add(name);
				}
			}

			return names.Distinct().ToArray();
		}
	}
}
