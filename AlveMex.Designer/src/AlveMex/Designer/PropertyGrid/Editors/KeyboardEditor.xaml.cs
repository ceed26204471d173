/*
 * Editor for the Keyboard property of the AlveMex TextBox, styled from the resource keyed by the
 * ComboBox type before its markup loads.
 */
using System.Windows.Controls;
using ICSharpCode.WpfDesign.PropertyGrid;

namespace AlveMex.Designer.PropertyGrid.Editors;

/// <summary>
/// Interaction logic for KeyboardEditor.xaml
/// </summary>
[PropertyEditor(typeof(AlveMex.Controls.TextBox), nameof(AlveMex.Controls.TextBox.Keyboard))]
public partial class KeyboardEditor {
    public KeyboardEditor() {
        SetResourceReference(StyleProperty, typeof(ComboBox));
        InitializeComponent();
    }
}
