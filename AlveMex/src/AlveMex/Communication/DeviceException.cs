/*
 * Exception for device errors that can carry an HTTP status code; the message-only constructor
 * leaves it 0.
 */
using System;

namespace AlveMex.Communication
{
    class DeviceException : Exception
    {
        public int HttpStatusCode { get; private set; }
        public DeviceException(String message, int httpStatusCode) : this(message)
        {
            this.HttpStatusCode = httpStatusCode;
        }

        public DeviceException(String message) : base(message)
        {
        }
    }
}
