/*
 * Helpers for judging a response's status: one tests for the 4xx range, the other wraps the
 * standard success check so its failure carries the status code in an HttpException.
 */
using System.Net.Http;

namespace AlveMex.Net.Http
{
    static class HttpResponseExtensions
    {
        /// <summary>
        /// True for codes 400 through 499 only.
        /// </summary>
        public static bool IsClientError(this HttpResponseMessage response)
        {
            var statusCode = (int)response.StatusCode;

            if (statusCode >= 400 && statusCode < 500)
                return true;

            return false;
        }

        public static void EnsureSuccessStatusCodeExtended(this HttpResponseMessage response)
        {
            var statusCode = response.StatusCode;

            try
            {
                response.EnsureSuccessStatusCode();
            }
            catch (HttpRequestException ex)
            {
                throw new HttpException(ex.Message, statusCode, ex);
            }
        }
    }
}
