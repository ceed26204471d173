/*
 * Carries a HEOS error id with the error text; SendRequest uses "-1" when the reply has none.
 */
using System;

namespace AlveMex.Communication
{
    class HeosException : Exception
    {
        public String ErrorId { get; }
        public HeosException(String errorId, String message) : base(message)
        {
            this.ErrorId = errorId;
        }
    }
}
