using System.Windows.Controls;
using DotNetKit.Windows.Controls;

namespace App.Converters
{
    /// <summary>
    /// Base of the property-grid combo boxes: an auto-complete combo box that takes the themed
    /// ComboBox style, which an implicit style does not give a subclass on its own.
    /// </summary>
    public class ComboBoxBase : AutoCompleteComboBox
    {
        public ComboBoxBase()
        {
            SetResourceReference(StyleProperty, typeof(ComboBox));
        }
    }
}
