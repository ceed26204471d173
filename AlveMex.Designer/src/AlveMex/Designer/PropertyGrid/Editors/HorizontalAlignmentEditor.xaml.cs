/*
 * Horizontal alignment editor that takes its style from the resource keyed by the ComboBox type.
 */
using System.Windows.Controls;

namespace AlveMex.Designer.PropertyGrid.Editors;

/// <summary>
/// Interaction logic for HorizontalAlignmentEditor.xaml
/// </summary>
public partial class HorizontalAlignmentEditor {
    public HorizontalAlignmentEditor() {
        SetResourceReference(StyleProperty, typeof(ComboBox));
        InitializeComponent();
    }
}
