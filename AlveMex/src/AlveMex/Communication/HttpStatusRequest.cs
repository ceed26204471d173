/*
 * Holds the URI, body content, content type and HTTP method that describe one HTTP request.
 */
using System.Net.Http;

namespace AlveMex.Communication
{
    internal class HttpStatusRequest
    {
        internal string URI { get; set; }
        internal string Content { get; set; }
        internal string ContentType { get; set; }
        internal HttpMethod Method { get; set; }
    }
}
