/*
 * Exception raised for an eWeLink error, carrying the service's numeric error code and the JSON
 * response it came from.
 */
namespace AlveMex.Communication
{
    using System;
    using Newtonsoft.Json.Linq;

    internal class EwelinkException : Exception
    {
        public int EwelinkErrorCode { get; }
        public JObject Json { get; }

        public EwelinkException(string message, int errorCode, JObject json) : base(message)
        {
            this.EwelinkErrorCode = errorCode;
            this.Json = json;
        }
    }
}
