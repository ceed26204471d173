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
        var editorDialog = new EditorDialog (editor, options)
        {
            Title = editor.Title
        };
        // The name box shows as options.IsNameEntryVisible says (EditorDialog reads the options).
        editorDialog.Owner = Application.Current.MainWindow;
        // Throws if ShowEditor returns null.
        return editorDialog.ShowEditor(Devices.Current.Sources.Select(x => x.Name)).Value;
    }

    public Task<bool> EditDevice(IEditor editor, EditorOptions options)
    {
        return EditDevice1(editor, options);
    }
}
