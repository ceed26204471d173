/*
 * Edits every string-typed property in a single-line text box that shares the app's TextBox style
 * and writes back on each change.
 */
using ICSharpCode.WpfDesign.PropertyGrid;
using System.Windows.Controls;
using System.Windows.Data;

[TypeEditor(typeof(string))]
public sealed class SingleLineTextEditor : TextBox
{
    public SingleLineTextEditor()
    {
        this.SetResourceReference(StyleProperty, typeof(TextBox));
        VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        // With AcceptsReturn off, Enter adds no line break to the value.
        AcceptsReturn = false;
        SetBinding(TextProperty, new Binding("Value")
        {
            Mode = BindingMode.TwoWay,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
        });
    }

    protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
    {
        base.OnPreviewKeyDown(e);
        // Keypad minus goes to the shared hyphen handler, as in the multi-line editor.
        if (e.Key == System.Windows.Input.Key.Subtract)
        {
            EditorKeyHandler.InsertHyphen(this, e);
        }
    }
}
