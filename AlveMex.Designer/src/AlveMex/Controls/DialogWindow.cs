namespace AlveMex.Controls
{
    /// <summary>
    /// The designer's dialog window: a tool window (no minimize or maximize, help button opens the
    /// documentation of its target type).
    /// </summary>
    public class DialogWindow : global::App.Converters.ToolWindowBase
    {
    }
}
