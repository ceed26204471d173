/*
 * Combo box that takes the application's default ComboBox style by resource reference, so it
 * follows theme changes at runtime.
 */
using ICSharpCode.WpfDesign.XamlDom;
using System.Windows.Controls;

namespace App.Converters
{
    public sealed partial class ThemedComboBox : ComboBox
    {
        public ThemedComboBox()
        {
            SetResourceReference(StyleProperty, typeof(ComboBox));
            InitializeComponent();
        }
    }
}
