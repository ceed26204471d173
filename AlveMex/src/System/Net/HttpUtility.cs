/*
 * URL helpers that read credentials from a URI's user info, build and append query strings, and
 * split a query back into decoded pairs.
 */
using System.Collections.Generic;
using System.Linq;

namespace System.Net
{
	internal static class HttpUtility
	{
		public static NetworkCredential GetCredentials(this Uri uri)
		{
			// "user:p%40ss" gives user and "p@ss"; no colon gives an empty password, and more than
			// one colon throws.
			string[] parts = uri.UserInfo.Split(':');
			if (parts.Length == 2) {
				return new NetworkCredential(Uri.UnescapeDataString(parts[0]), Uri.UnescapeDataString(parts[1]));
			}

			if (parts.Length == 1) {
				return new NetworkCredential(Uri.UnescapeDataString(parts[0]), string.Empty);
			}

			throw new Exception("Invalid credentials");
		}

		public static string ConvertToQueryString(IDictionary<string, object> fields)
		{
			// Keys and values are URL-encoded, so {a:1, b:"x y"} becomes "?a=1&b=x+y".
			return "?" + string.Join("&", fields.Select(kvp =>
				string.Format("{0}={1}", WebUtility.UrlEncode(kvp.Key), WebUtility.UrlEncode(kvp.Value.ToString()))));
		}

		public static string GetQueryString(string url)
		{
			int index = url.IndexOf('?');
			if (index != -1) {
				return url.Substring(index + 1);
			}

			return null;
		}

		public static string GetUriWithQueryString(string uri, Dictionary<string, object> fields)
		{
			if (fields != null && fields.Count > 0) {
				return uri + ConvertToQueryString(fields);
			}

			return uri;
		}

		public static Dictionary<string, string> ParseQueryString(string query)
		{
			string[] pairs = query?.Split('&');
			if (pairs == null) {
				return null;
			}

			// Each pair splits on its first '=' only, so "a=b=c" maps a to "b=c"; pieces with no
			// '=' are dropped.
			return pairs
				.Select(o => o.Split(new[] { '=' }, 2))
				.Where(items => items.Count() == 2)
				.ToSafeDictionary(pair => WebUtility.UrlDecode(pair[0]), pair => WebUtility.UrlDecode(pair[1]));
		}
	}
}
