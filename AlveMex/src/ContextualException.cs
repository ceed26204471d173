/*
 * An exception that carries an error code, fixed when it is constructed, plus an optional error
 * detail and key/value data that callers can attach afterwards through the public setters.
 */
using System;
using System.Collections.Generic;

sealed class ContextualException : Exception
{
    private string errorCode;
    private string errorDetail;
    /// <summary>
    /// The setter stores this sequence reference as given, and it stays null until a caller sets
    /// it.
    /// </summary>
    private IEnumerable<KeyValuePair<string, object>> data;

    public ContextualException(string errorCode, string message) : base(message)
    {
        SetErrorCode(errorCode);
    }

    public string GetErrorCode()
    {
        return errorCode;
    }

    /// <summary>
    /// Private, so the error code can only be set by the constructor.
    /// </summary>
    private void SetErrorCode(string value)
    {
        errorCode = value;
    }

    public string GetErrorDetail()
    {
        return errorDetail;
    }

    public void SetErrorDetail(string value)
    {
        errorDetail = value;
    }

    public IEnumerable<KeyValuePair<string, object>> GetData()
    {
        return data;
    }

    public void SetData(IEnumerable<KeyValuePair<string, object>> value)
    {
        data = value;
    }
}
