using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using AlveMex.Data;
using AlveMex.Controls;

namespace AlveMex.Designer.Services;

class ObjectEditService : IObjectEditService
{
    /// <summary>
    /// Shows a modal editor owned by the main window. The existing source names are passed to the
    /// dialog, and its nullable result is unwrapped.
    /// </summary>
    public static async Task<bool> EditDevice1 (IEditor editor, EditorOptions options)
    {
        var editorDialog = new ObjectEditorDialog (editor, options)
        {
            Title = editor.Title
        };
        // The default name is the editor title.
        editorDialog.DefaultName = editorDialog.Title;
        editorDialog.Owner = Application.Current.MainWindow;
        editorDialog.HideNameEditor = !options.IsNameEntryVisible;
        // Throws if ShowDialog returns null.
        return editorDialog.ShowDialog(Devices.Current.Sources.Select(x => x.Name)).Value;
    }

    public Task<bool> EditDevice(IEditor editor, EditorOptions options)
    {
        return EditDevice1(editor, options);
    }
}
