/*
 * Holds one account's details as a mutable record. The id is fixed when the object is built, while
 * name, number, token, region, source and version start at their default values and are filled and
 * read back through paired setters and getters.
 */
using AlveMex.Data;

sealed class AccountInfo
{
    private string accountName;
    /// <summary>
    /// Readonly and assigned only in the constructor, so the id cannot change after creation; no
    /// other field has this guarantee.
    /// </summary>
    private readonly string accountId;
    private string accountNumber;
    private string accountToken;
    private string accountRegion;
    private SourceInfo source;
    private VeraVersion version;

    /// <summary>
    /// Stores the id exactly as given, with no check, so a null or empty id is kept as is.
    /// </summary>
    public AccountInfo(string _accountId)
    {
        this.accountId = _accountId;
    }

    public string GetAccountName()
    {
        return accountName;
    }

    public void SetAccountName(string _accountName)
    {
        accountName = _accountName;
    }

    public string GetAccountId()
    {
        return accountId;
    }

    public string GetAccountNumber()
    {
        return accountNumber;
    }

    public void SetAccountNumber(string _accountNumber)
    {
        accountNumber = _accountNumber;
    }

    public string GetAccountToken()
    {
        return accountToken;
    }

    /// <summary>
    /// Like every setter here, this overwrites the previous value without validation; passing null
    /// clears it.
    /// </summary>
    public void SetAccountToken(string _accountToken)
    {
        accountToken = _accountToken;
    }

    public string GetAccountRegion()
    {
        return accountRegion;
    }

    public void SetAccountRegion(string _accountRegion)
    {
        accountRegion = _accountRegion;
    }

    public SourceInfo GetSource()
    {
        return source;
    }

    public void SetSource(SourceInfo value)
    {
        source = value;
    }

    public VeraVersion GetVersion()
    {
        return version;
    }

    public void SetVersion(VeraVersion value)
    {
        version = value;
    }
}
