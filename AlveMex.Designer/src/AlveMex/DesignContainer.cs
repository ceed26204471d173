using System.Windows.Controls;

namespace AlveMex
{
    /// <summary>The control of the device frame that the designer loads the open page into (set by XamlDesigner).</summary>
    static class DesignContainer
    {
        public static Control Current { get; set; }
    }
}
