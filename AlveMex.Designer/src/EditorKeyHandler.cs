using System.Windows.Controls;
using System.Windows.Input;

/// <summary>
/// Keys that property-grid text editors handle themselves instead of passing them on.
/// </summary>
public static class EditorKeyHandler
{
    /// <summary>
    /// The numeric-keypad minus types a hyphen over the selection, and the key is marked handled
    /// so no command bound to it fires while text is edited.
    /// </summary>
    public static void InsertHyphen(TextBox textBox, KeyEventArgs e)
    {
        if (textBox.IsReadOnly)
            return;
        var caret = textBox.SelectionStart;
        textBox.SelectedText = "-";
        textBox.CaretIndex = caret + 1;
        e.Handled = true;
    }
}
