/*
 * Signals that the cloud login rejected the supplied credentials.
 */
using System;

namespace AlveMex.Communication
{
    class VeraAuthorizationException : Exception
    {
        public VeraAuthorizationException(string message)
            : base(message)
        {
        }
    }
}
