/*
 * Text held either as a plain string or as a MultiBindingProperty.
 */
namespace AlveMex.Data
{
    public interface ITextControl
    {
        MultiBindingProperty MultiBindingText { get; set; }

        string Text { get; set; }
    }
}
