/*
 * Exception holding a message and, optionally, the inner exception behind it.
 */
using System;

internal sealed class ReadingException : Exception
{
    public ReadingException(string message, Exception inner) : base(message, inner)
    {
    }

    public ReadingException(string message) : base(message)
    {
    }
}
