/*
 * Helpers that turn Newtonsoft JSON tokens into .NET values or plain strings, read the first match
 * of a JSON path, and parse text without throwing.
 */
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace System
{
	internal static class JTokenExtensions
	{
		public static object ToTypedValue(this JToken attribute)
		{
			if (attribute == null) {
				return null;
			}

			switch (attribute.Type) {
				case JTokenType.Boolean:
					return (bool)attribute;
				case JTokenType.Float:
					return (double)attribute;
				case JTokenType.Integer:
					var longValue = (long)attribute;
					// A JSON 5 comes back as a boxed int and 3000000000 as a long, so callers must
					// expect either type.
					return longValue >= int.MinValue && longValue <= int.MaxValue ? (object)(int)longValue : longValue;
				case JTokenType.String:
					return (string)attribute;
				case JTokenType.Date:
					return (DateTime)attribute;
				case JTokenType.Array:
					try {
						// Arrays of scalars become strings; an array holding something that cannot
						// convert, such as an object, yields null.
						return attribute.ToObject<string[]>();
					} catch {
						return null;
					}
				default:
					return attribute.ToString();
			}
		}

		internal static string ToStandardizedString(this JToken token)
		{
			if (token is JValue jValue) {
				var value = jValue.Value;
				if (value is bool boolValue) {
					return boolValue ? "true" : "false";
				}

				if (value is string stringValue) {
					// Numeric text is parsed with the invariant culture and printed with the
					// current one, so "1,000.50" becomes "1000.5" where the culture uses a dot.
					if (double.TryParse(stringValue, NumberStyles.Number, CultureInfo.InvariantCulture, out var number)) {
						return number.ToString();
					}
					return stringValue;
				}

				return value?.ToString();
			}

			return token?.ToString();
		}

		internal static string EvaluateJsonPath(this JToken responseJson, string jsonPath)
		{
			var token = responseJson.SelectTokens(jsonPath)?.FirstOrDefault();
			if (token != null) {
				if (token.Type == JTokenType.Boolean) {
					// Boolean tokens print as "True" or "False", so they are lowered to match
					// JSON; no match gives an empty string.
					return token.ToString().ToLower();
				}
				return token.ToString();
			}

			return string.Empty;
		}

		internal static bool TryParse(string value, out JToken jToken)
		{
			try {
				jToken = JToken.Parse(value);
				return true;
			} catch {
				jToken = null;
				return false;
			}
		}
	}
}
