/*
 * Exception that keeps a status code and the parsed JSON response next to its message; both are
 * set once at construction and read through getters.
 */
using System;
using Newtonsoft.Json.Linq;

internal sealed class ApiResponseException : Exception
{
    private readonly int statusCode;
    private readonly JObject response;

    public ApiResponseException(string message, int statusCode, JObject response) : base(message)
    {
        this.statusCode = statusCode;
        this.response = response;
    }

    public int GetStatusCode()
    {
        return this.statusCode;
    }

    public JObject GetResponse()
    {
        return this.response;
    }
}
