/*
 * Exception carrying a message and an integer error code; the code stays 0 when the message-only
 * constructor is used.
 */
using System;

internal sealed class ApiException : Exception
{
    private int errorCode;

    public ApiException(string message, int errorCode) : this(message)
    {
        this.SetErrorCode(errorCode);
    }

    public ApiException(string message) : base(message)
    {
    }

    public int GetErrorCode()
    {
        return this.errorCode;
    }

    private void SetErrorCode(int value)
    {
        this.errorCode = value;
    }
}
