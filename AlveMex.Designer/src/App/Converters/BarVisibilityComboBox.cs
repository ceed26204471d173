/*
 * Combo box registered as the property-grid editor for BarVisible values. Its constructor attaches
 * the host's default ComboBox style by resource reference before it loads its own XAML.
 */
using AlveMex.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ICSharpCode.WpfDesign.Designer.Services;
using ICSharpCode.WpfDesign.PropertyGrid;
using ComboBox = System.Windows.Controls.ComboBox;

namespace App.Converters
{
    [TypeEditor(typeof(AlveMex.Data.BarVisible))]
    public sealed partial class BarVisibilityComboBox : ComboBox
    {
        public BarVisibilityComboBox()
        {
            SetResourceReference(StyleProperty, typeof(ComboBox));
            InitializeComponent();
        }
    }
}
