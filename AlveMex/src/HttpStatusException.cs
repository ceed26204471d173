/*
 * Pairs an HTTP status code with a message and the underlying HttpRequestException, exposing the
 * status through GetStatusCode.
 */
using System;
using System.Net;
using System.Net.Http;

internal sealed class HttpStatusException : Exception
{
    private readonly HttpStatusCode _statusCode;

    public HttpStatusException(string message, HttpStatusCode statusCode, HttpRequestException exception) : base(message, exception)
    {
        _statusCode = statusCode;
    }

    public HttpStatusCode GetStatusCode()
    {
        return _statusCode;
    }
}
