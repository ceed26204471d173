using System.Windows.Controls;

namespace AlveMex.Forms.Platform.WPF
{
    /// <summary>
    /// Tab control of the simulator's tabbed pages; the subclasses place the headers.
    /// </summary>
    public class TabControlBase : TabControl
    {
    }
}
