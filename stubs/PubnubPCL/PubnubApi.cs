// Stand-in for PubnubPCL (PubnubApi): PNConfiguration, PNOperationType and UriUtil.EncodeUriComponent.
using System;

namespace PubnubApi
{
    public class PNConfiguration
    {
        public string Origin { get; set; }
        public string SubscribeKey { get; set; } = string.Empty;
        public string Uuid { get; set; } = "pn-" + Guid.NewGuid();
    }

    public enum PNOperationType
    {
        None,
        PNPublishOperation,
        PNSubscribeOperation
    }

    public static class UriUtil
    {
        /// <summary>
        /// Percent-encodes a URL component (RFC 3986); commas and colons stay as they are when asked,
        /// and with ignorePercent2fEncode a "/" is not encoded.
        /// </summary>
        public static string EncodeUriComponent(bool forPamSignature, string s, PNOperationType type, bool ignoreComma, bool ignoreColon, bool ignorePercent2fEncode)
        {
            if (s == null)
                return string.Empty;
            string encoded = Uri.EscapeDataString(s);
            if (ignoreComma)
                encoded = encoded.Replace("%2C", ",");
            if (ignoreColon)
                encoded = encoded.Replace("%3A", ":");
            if (ignorePercent2fEncode)
                encoded = encoded.Replace("%2F", "/");
            return encoded;
        }
    }
}
