/*
 * Property grid editor for GridLength values that takes its style from the resource keyed by the
 * TextBox type. It watches key presses before its children receive them and hands the
 * numeric-keypad minus key to a shared extension handler.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using ICSharpCode.WpfDesign.PropertyGrid;
using AlveMex.Designer.Extensions;

namespace AlveMex.Designer.PropertyGrid.Editors;

/// <summary>
/// Interaction logic for GridLengthEditor.xaml
/// </summary>
[TypeEditor(typeof(System.Windows.GridLength))]
public partial class GridLengthEditor {
    public GridLengthEditor() {
        SetResourceReference(StyleProperty, typeof(TextBox));
        InitializeComponent();
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e) {
        // The base preview handling runs first; the Subtract check comes after it.
        base.OnPreviewKeyDown(e);

        // Intercept subtract key
        if (e.Key == Key.Subtract) {
            this.HandleSubtractKey(e);
        }  
    }
}
