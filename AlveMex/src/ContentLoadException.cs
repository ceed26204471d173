/*
 * An exception type that carries only a message text.
 */
using System;

internal sealed class ContentLoadException : Exception
{
    public ContentLoadException(string message) : base(message)
    {
    }
}
