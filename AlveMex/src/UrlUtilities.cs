/*
 * Extension and helper methods for URLs: reading login credentials from a URI's user-info part,
 * and building, appending, extracting and parsing query strings. AppendQueryString builds on
 * BuildQueryString, and GetQueryString's output is the kind of string ParseQueryString accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

static class UrlUtilities
{
    public static NetworkCredential GetCredentials(this Uri uri)
    {
        // Splits at every ':', so a user-info with two or more colons throws, while an empty
        // user-info yields a single empty part and a credential with an empty user name.
        var authInfo = uri.UserInfo.Split(':');
        if(authInfo.Length == 2)
        {
            return new NetworkCredential(Uri.UnescapeDataString(authInfo[0]), Uri.UnescapeDataString(authInfo[1]));
        }
        if(authInfo.Length == 1)
        {
            return new NetworkCredential(Uri.UnescapeDataString(authInfo[0]), string.Empty);
        }
        throw new Exception("Invalid credentials");
    }

    public static string BuildQueryString(IDictionary<string, object> dictionary)
    {
        // Always starts with '?', so an empty dictionary gives "?"; {a: 1, b: "x y"} gives
        // "?a=1&b=x+y".
        return "?" + string.Join("&", dictionary.Select(r => $"{WebUtility.UrlEncode(r.Key)}={WebUtility.UrlEncode(r.Value.ToString())}"));
    }

    public static string GetQueryString(string value)
    {
        // Uses the first '?', so "/p?a=1" returns "a=1"; a string without '?' returns null.
        var index = value.IndexOf('?');
        if(index != -1)
        {
            return value.Substring(index + 1);
        }

        return null;
    }

    public static string AppendQueryString(string source, Dictionary<string, object> jsonData)
    {
        // A null or empty dictionary leaves source unchanged rather than appending a lone "?".
        if(jsonData != null && jsonData.Count > 0)
        {
            return source + BuildQueryString(jsonData);
        }
        return source;
    }

    public static Dictionary<string, string> ParseQueryString(string query)
    {
        // A null query returns null instead of an empty dictionary.
        var collection = query?.Split('&');
        if(collection == null)
        {
            return null;
        }
        // Pairs are split at the first '=', so "a=b=c" gives "b=c"; a pair without '=', like "flag",
        // is dropped. Decoding after the split keeps an encoded %3D or %26 inside its value.
        return collection.Select(r => r.Split(new[] { '=' }, 2)).Where(r => r.Count() == 2).ToSafeDictionary(r => WebUtility.UrlDecode(r[0]), r => WebUtility.UrlDecode(r[1]));
    }
}
