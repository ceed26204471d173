/*
 * An exception that carries a message plus separate error and reason strings, both settable after
 * construction.
 */
using System;

namespace AlveMex.Communication
{
    class ArloException : Exception
    {
        public string Error { get; set; }
        public string Reason { get; set; }

        public ArloException(string message, string error, string reason) : base(message)
        {
            this.Error = error;
            this.Reason = reason;
        }
    }
}
