namespace AlveMex.Data
{
    /// <summary>
    /// device is 0 and so the default.
    /// </summary>
    public enum EwelinkCategory
    {
        device,
        None,
    }
}
