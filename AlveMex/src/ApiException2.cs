/*
 * Carries an ErrorCode in an exception whose message comes from ErrorMessages, with "Unknown
 * Error" as the fallback text.
 */
using System;

internal sealed class ApiException2 : Exception
{
    private ErrorCode _errorCode;

    public ApiException2(ErrorCode errorCode, Exception exception) : base(ErrorMessages.GetMessage(errorCode, "Unknown Error"), exception)
    {
        SetErrorCode(errorCode);
    }

    public ApiException2(ErrorCode errorCode) : base(ErrorMessages.GetMessage(errorCode, "Unknown Error"))
    {
        SetErrorCode(errorCode);
    }

    public ErrorCode GetErrorCode()
    {
        return _errorCode;
    }

    public void SetErrorCode(ErrorCode errorCode)
    {
        _errorCode = errorCode;
    }

    public string GetErrorMessage()
    {
        // Looks the text up again from the current code, so it follows a later SetErrorCode call,
        // while Message stays fixed at construction.
        return ErrorMessages.GetMessage(GetErrorCode(), "Unknown Error");
    }
}
