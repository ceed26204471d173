namespace AlveMex.Data.Legacy
{
    /// <summary>
    /// Off is first, so an unset value defaults to Off.
    /// </summary>
    public enum OnOffStatesDefault
    {
        Off,
        On
    }

    /// <summary>
    /// Kept apart from AlveMex.Data.ThemeColorType so older data keeps its own type; the member
    /// order matches it.
    /// </summary>
    public enum ThemeColorType
    {
        Accent,
        Background,
        Foreground,
        Custom
    }

    public enum ViewMode
    {
        Auto,
        Grid,
        List
    }

    public enum VisibilityConditionOperator
    {
        AND,
        OR
    }

    public enum Orientation
    {
        Vertical,
        Horizontal
    }

    public enum Stretch
    {
        Fill,
        Uniform,
        UniformToFill
    }

    public enum ButtonType
    {
        Normal,
        Momentary,
        Pulse,
        Repeat,
        Toggle
    }
}
