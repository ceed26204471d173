/*
 * Wraps a failed controller lookup for one account, keeping the username along with the cause.
 */
using System;

namespace AlveMex.Communication
{
    class VeraLocatorException : Exception
    {
        public string Username { get; }

        public VeraLocatorException(string username, Exception innerException) : base("VeraLocatorException", innerException)
        {
            Username = username;
        }
    }
}
