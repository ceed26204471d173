/*
 * Defines a sealed exception that pairs a message with an inner exception.
 */
using System;

internal sealed class WrappedException : Exception
{
    /// <summary>
    /// The base constructor exposes these as Message and InnerException.
    /// </summary>
    public WrappedException(string message, Exception inner) : base(message, inner) { }
}
