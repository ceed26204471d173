namespace AlveMex.Data
{
    /// <summary>
    /// device is the only member, so it is also the default.
    /// </summary>
    public enum EwelinkCategory
    {
        device,
    }
}
