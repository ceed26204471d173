/*
 * Exception that carries only a message, used for application-level errors.
 */
using System;

internal sealed class AppException : Exception
{
    public AppException(String message) : base(message)
    {
    }
}
