/*
 * Editor for int and nullable int properties; the code-behind only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.WpfDesign.PropertyGrid;

namespace AlveMex.Designer.PropertyGrid.Editors;

/// <summary>
/// Interaction logic for IntegerEditor.xaml
/// </summary>
[TypeEditor(typeof(int))]
[TypeEditor(typeof(int?))]
public partial class IntegerEditor {

    public IntegerEditor() {
        InitializeComponent();
    }
}
