/*
 * Defines what an object editor must provide: the edited object and a title, answers to
 * per-property questions keyed by a property name string, and asynchronous delete,
 * save-preparation and save steps that each take a CancellationToken. Several per-property methods
 * receive the value the caller would otherwise use, such as defaultLabel or defaultEditorType, and
 * return the value to apply.
 */
namespace AlveMex.Data
{
    using Harmony;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IEditor
    {
        object EditObject { get; }
        string Title { get; }

        CollectionForEditor GetItemsSource(string propertyName);
        object GetGroupValue(string propertyName);
        ListViewParameters GetListViewParameters(string propertyName);
        string[] GetDependencies(string propertyName);
        /// <summary>
        /// Receives the visibility already worked out for the property and returns the visibility
        /// to use.
        /// </summary>
        bool IsVisible(string propertyName, bool visible);
        EditorType GetEditorType(string propertyName, EditorType defaultEditorType);
        string GetGroupOwner();
        Task Delete(CancellationToken cancellationToken);
        Task PrepareSave(CancellationToken cancellationToken);
        /// <summary>
        /// Reports its outcome as a bool, unlike Delete and PrepareSave, which return a plain Task.
        /// </summary>
        Task<bool> Save(CancellationToken cancellationToken);
        string GetLabel(string propertyName, string defaultLabel);
        string GetDescription();
        bool AlertIfChangesOnBack { get; }
        bool AutoSave { get; }
        bool ValidateName(string name);
        void OnAppearing();
        void OnClose(EditorResult result);
        void OnPresented(IEditorPresenter presenter);
    }
}
