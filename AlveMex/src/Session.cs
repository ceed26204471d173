/*
 * Holds login state for one session: the access token given at construction, plus issue and expiry
 * times, a retry count, user id, refresh token and a confirmed flag, each set later through its
 * own setter. Unset times read as DateTime.MinValue and unset strings as null. Nothing here checks
 * that expiry follows issue or limits the retry count.
 */
using System;

internal sealed class Session
{
    private string token;
    private DateTime issued;
    private DateTime expires;
    private int retryCount;
    private string userId;
    private string refreshToken;
    private bool confirmed;

    public Session(string token)
    {
        Init(token);
    }

    public string GetToken()
    {
        return this.token;
    }

    /// <summary>
    /// Private and called only by the constructor, so the token cannot change once the session
    /// exists.
    /// </summary>
    void Init(string token)
    {
        this.token = token;
    }

    public DateTime GetIssued()
    {
        return this.issued;
    }
    public void SetIssued(DateTime value)
    {
        this.issued = value;
    }

    public DateTime GetExpires()
    {
        return this.expires;
    }
    public void SetExpires(DateTime value)
    {
        this.expires = value;
    }

    public int GetRetryCount()
    {
        return this.retryCount;
    }
    public void SetRetryCount(int value)
    {
        this.retryCount = value;
    }

    public string GetUserId()
    {
        return this.userId;
    }
    public void SetUserId(string value)
    {
        this.userId = value;
    }

    public string GetRefreshToken()
    {
        return this.refreshToken;
    }
    public void SetRefreshToken(string value)
    {
        this.refreshToken = value;
    }

    public bool IsConfirmed()
    {
        return this.confirmed;
    }
    public void SetConfirmed(bool value)
    {
        this.confirmed = value;
    }
}
