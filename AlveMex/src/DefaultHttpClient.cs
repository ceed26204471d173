/*
 * Subclasses HttpClient so that a parameterless constructor builds it over a new
 * HttpClientHandler.
 */
using System.Net.Http;

sealed class DefaultHttpClient: HttpClient
{
    public DefaultHttpClient(): base(new HttpClientHandler())
    {
    }
}
