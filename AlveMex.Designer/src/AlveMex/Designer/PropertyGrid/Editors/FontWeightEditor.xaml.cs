/*
 * Property grid editor for FontWeight and nullable FontWeight values. It takes its style from the
 * resource keyed by the ComboBox type, then loads its markup.
 */
using System.Windows.Controls;
using ICSharpCode.WpfDesign.PropertyGrid;

namespace AlveMex.Designer.PropertyGrid.Editors;

/// <summary>
/// Interaction logic for FontWeightEditor.xaml
/// </summary>
[TypeEditor(typeof(System.Windows.FontWeight))]
[TypeEditor(typeof(System.Windows.FontWeight?))]
public partial class FontWeightEditor {
    public FontWeightEditor() {
        SetResourceReference(StyleProperty, typeof(ComboBox));
        InitializeComponent();
    }
}
