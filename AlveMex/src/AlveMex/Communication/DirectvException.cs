/*
 * Exception that keeps the JSON response the error came with, exposed through Response.
 */
using Newtonsoft.Json.Linq;
using System;

namespace AlveMex.Communication
{
    class DirectvException : Exception
    {
        public JContainer Response { get; }
        public DirectvException(String message, JContainer response) : base(message)
        {
            this.Response = response;
        }
    }
}
