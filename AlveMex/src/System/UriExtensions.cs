namespace System
{
	internal static class UriExtensions
	{
		/// <summary>
		/// Scheme, port, path, query and user info are kept.
		/// </summary>
		public static Uri ReplaceHost(this Uri uri, string newHost)
		{
			return new UriBuilder(uri) { Host = newHost }.Uri;
		}

		public static Uri GetBaseUri(this Uri uri)
		{
			// Drops path and query; scheme, user info, host and port remain.
			return new UriBuilder(uri) { Query = null, Path = null }.Uri;
		}
	}
}
