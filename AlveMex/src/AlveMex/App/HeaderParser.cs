/*
 * An extension method that reads the media type and the multipart boundary from content headers.
 * It uses the typed ContentType header when one is present. Otherwise it scans the raw headers for
 * a content-type entry, splits the values on semicolons and parses name=value parameters by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;

namespace AlveMex.App
{
    internal static class HeaderParser
    {
        public static bool TryParseContentType(this HttpContentHeaders headers, out string mediaType, out string boundary)
        {
            if (headers?.ContentType != null)
            {
                // The media type is lower-cased and trimmed only on this path. Boundary stays null
                // unless a parameter is named exactly "boundary", and that name match is
                // case-sensitive.
                mediaType = headers.ContentType.MediaType?.ToLower().Trim();
                boundary = headers.ContentType.Parameters?.Where((parameter) => parameter.Name == "boundary").FirstOrDefault()?.Value;

                return true;
            }

            // The key comparison is case-insensitive. Each non-empty value of the first matching
            // header is split on ';', so "multipart/mixed; boundary=abc" gives ["multipart/mixed",
            // " boundary=abc"].
            string[] partHttpContentTypeHeader = (from header in headers where header.Key.ToLower() == "content-type" select header).FirstOrDefault().Value?.Where((value) => !string.IsNullOrEmpty(value)).SelectMany((value) => value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)).ToArray();

            if (partHttpContentTypeHeader != null)
            {
                string s;

                // A lone segment, such as "text/plain" with no parameters, falls through and
                // returns false with both outputs null.
                if (partHttpContentTypeHeader.Length > 1)
                {
                    mediaType = partHttpContentTypeHeader[0];

                    Dictionary<string, string> partContentTypeValues = new Dictionary<string, string>();
                    foreach (string s1 in partHttpContentTypeHeader.Skip(1))
                    {
                        s = s1;
                        int num = s.IndexOf('=');

                        if (num >= 0)
                        {
                            string key = s.Substring(0, num).Trim();
                            // Segments without '=' are skipped, and a repeated key keeps its last
                            // value. For example, " boundary=abc" yields key "boundary" and value
                            // "abc".
                            string value = s.Substring(num + 1, s.Length - (num + 1)).Trim();
                            partContentTypeValues[key] = value;
                        }
                    }

                    partContentTypeValues.TryGetValue("boundary", out boundary);

                    return true;
                }

                mediaType = null;
                boundary = null;

                return false;
            }

            mediaType = null;
            boundary = null;

            return false;
        }
    }
}
