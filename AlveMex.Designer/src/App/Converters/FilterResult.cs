namespace App.Converters
{
    /// <summary>
    /// The property-panel group a property name maps to (DesignSurface2.MapNameToCategoryKey).
    /// no and event_handler mark properties that are not shown.
    /// </summary>
    public enum FilterResult
    {
        no,
        layout,
        general,
        behavior,
        brush,
        effect,
        toggle,
        textbox,
        image,
        text,
        color,
        listbox,
        event_handler
    }
}
