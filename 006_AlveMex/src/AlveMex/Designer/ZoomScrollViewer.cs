using System.Windows.Controls;

namespace AlveMex.Designer
{
    /// <summary>The scroll viewer around the device frame on the design surface (XamlDesigner.xaml).</summary>
    public class ZoomScrollViewer : ScrollViewer
    {
    }
}
