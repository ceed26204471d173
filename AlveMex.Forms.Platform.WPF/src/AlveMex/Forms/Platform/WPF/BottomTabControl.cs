namespace AlveMex.Forms.Platform.WPF
{
    /// <summary>
    /// <see cref="TabControlBase"/> that displays it's headers at the bottom
    /// </summary>
    public class BottomTabControl : TabControlBase
    {
        /// <summary>
        /// Behaviour comes entirely from TabControlBase.
        /// </summary>
        public BottomTabControl()
        {
        }
    }
}
