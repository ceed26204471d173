namespace AlveMex.Data
{
    /// <summary>
    /// How the app treats scripts of older projects; None keeps the settings page as their target.
    /// </summary>
    public enum LegacyOptions
    {
        None,
    }
}
