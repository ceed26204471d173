/*
 * The outcome of closing an editor, the type IEditor.OnClose receives, and None is 0 and so the
 * default.
 */
namespace AlveMex.Data
{
    public enum EditorResult
    {
        None,
        Save,
        Delete,
    }
}
