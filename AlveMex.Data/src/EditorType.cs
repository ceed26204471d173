/*
 * Editor kinds a property can use, with Default as 0, and IEditor.GetEditorType returns one of
 * these when given a fallback.
 */
namespace AlveMex.Data
{
    public enum EditorType
    {
        Default,
        PasswordBox,
        EncryptedPasswordBox,
        RichTextBox,
        Unavailable,
        ReadOnly,
        AutoSuggestBox,
        ComboBoxAlternate,
    }
}
