/*
 * Editor for Stretch values, styled from the resource keyed by the ComboBox type before its markup
 * loads.
 */
using System.Windows.Controls;

namespace AlveMex.Designer.PropertyGrid.Editors;

/// <summary>
/// Interaction logic for ImageStretchEditor.xaml
/// </summary>
[ICSharpCode.WpfDesign.PropertyGrid.TypeEditor(typeof(System.Windows.Media.Stretch))]
public partial class ImageStretchEditor {
    public ImageStretchEditor() {
        SetResourceReference(StyleProperty, typeof(ComboBox));
        InitializeComponent();
    }
}
