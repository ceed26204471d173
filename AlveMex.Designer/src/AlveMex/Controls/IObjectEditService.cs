using System.Threading.Tasks;
using AlveMex.Data;

namespace AlveMex.Controls
{
    /// <summary>
    /// Opens the designer's editor dialog for an object the simulated app asks to edit (the
    /// simulator's ShowEditor hands its editors here).
    /// </summary>
    interface IObjectEditService
    {
        Task<bool> EditDevice(IEditor editor, EditorOptions options);
    }
}
