namespace AlveMex.Forms.Platform.WPF
{
    /// <summary>
    /// <see cref="TabControlBase"/> that displays its headers at the top
    /// </summary>
    public class TopTabControl : TabControlBase
    {
        public TopTabControl()
        {
        }
    }
}
