/*
 * Edits a digital clock's Format as wrapping multi-line text that writes back to the property on
 * every change.
 */
using ICSharpCode.WpfDesign.PropertyGrid;
using System.Windows.Controls;
using System.Windows.Data;

[PropertyEditor(typeof(AlveMex.Controls.DigitalClock), nameof(AlveMex.Controls.DigitalClock.Format))]
public sealed class MultilineTextEditor : TextBox
{
    public MultilineTextEditor()
    {
        // Takes the app's TextBox style by resource reference, so it matches other text boxes and
        // follows later changes to that resource.
        this.SetResourceReference(StyleProperty, typeof(TextBox));
        TextWrapping = System.Windows.TextWrapping.Wrap;
        VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        AcceptsReturn = true;
        SetBinding(TextProperty, new Binding("Value")
        {
            Mode = BindingMode.TwoWay,
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
        });
    }

    protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
    {
        base.OnPreviewKeyDown(e);
        // The numeric keypad minus key goes to the shared hyphen handler after base handling has
        // run.
        if (e.Key == System.Windows.Input.Key.Subtract)
        {
            EditorKeyHandler.InsertHyphen(this, e);
        }
    }
}
