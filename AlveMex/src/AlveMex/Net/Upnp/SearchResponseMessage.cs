using System;
using System.Collections.Generic;
using System.Net;

namespace AlveMex.Net.Upnp
{
  /// <summary>
  /// An SSDP reply to an M-SEARCH: the HTTP-style headers, with the UDN taken from the USN
  /// ("uuid:...::urn:...") and the description URL from LOCATION.
  /// </summary>
  class SearchResponseMessage : EventArgs
  {
    public string UDN { get; private set; }
    public Uri Location { get; private set; }
    public string SearchTarget { get; private set; }
    public string Server { get; private set; }
    public IPAddress LocalAddress { get; private set; }
    public IDictionary<string, string> Headers { get; private set; }

    public static bool TryCreate(string response, IPAddress localAddress, out SearchResponseMessage message)
    {
      message = null;
      if (string.IsNullOrEmpty(response))
        return false;

      var lines = response.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
      if (!lines[0].StartsWith("HTTP/", StringComparison.OrdinalIgnoreCase) || !lines[0].Contains(" 200"))
        return false;

      var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      for (int i = 1; i < lines.Length; i++)
      {
        int colon = lines[i].IndexOf(':');
        if (colon > 0)
          headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
      }

      if (!headers.TryGetValue("LOCATION", out var location) || !Uri.TryCreate(location, UriKind.Absolute, out var locationUri))
        return false;
      if (!headers.TryGetValue("USN", out var usn) || string.IsNullOrEmpty(usn))
        return false;

      int separator = usn.IndexOf("::", StringComparison.Ordinal);
      headers.TryGetValue("ST", out var st);
      headers.TryGetValue("SERVER", out var server);

      message = new SearchResponseMessage
      {
        UDN = separator >= 0 ? usn.Substring(0, separator) : usn,
        Location = locationUri,
        SearchTarget = st,
        Server = server,
        LocalAddress = localAddress,
        Headers = headers
      };
      return true;
    }
  }
}
