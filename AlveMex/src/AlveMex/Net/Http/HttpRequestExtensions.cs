/*
 * Attaches an optional per-request timeout to HttpRequestMessage.Properties under a fixed key and
 * reads it back; this code only stores and returns the value.
 */
using System;
using System.Net.Http;

namespace AlveMex.Net.Http
{
    static class HttpRequestExtensions
    {
        private static string TimeoutPropertyKey = "RequestTimeout";

        public static void SetTimeout(this HttpRequestMessage request, TimeSpan? timeout)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            request.Properties[TimeoutPropertyKey] = timeout;
        }

        public static TimeSpan? GetTimeout(this HttpRequestMessage request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));

            // Storing null through SetTimeout leaves a null entry, which fails the type test, so
            // both a missing key and a cleared timeout give null.
            if(request.Properties.TryGetValue(TimeoutPropertyKey, out object timeout) && timeout is TimeSpan)
            {
                TimeSpan timeoutSpan = (TimeSpan)timeout;

                return timeoutSpan;
            }

            return null;
        }
    }
}
