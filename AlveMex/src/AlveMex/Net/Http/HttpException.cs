/*
 * Exception for a failed response that keeps the HTTP status code alongside the original
 * HttpRequestException, which becomes its inner exception.
 */
using System;
using System.Net;
using System.Net.Http;

namespace AlveMex.Net.Http
{
    class HttpException : Exception
    {
        public HttpStatusCode HttpStatusCode { get; }

        public HttpException(string message, HttpStatusCode httpStatusCode, HttpRequestException innerException)
            : base(message, innerException)
        {
            HttpStatusCode = httpStatusCode;
        }
    }
}
