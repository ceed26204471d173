/*
 * Base for IEditor implementations in which a subclass must supply only Title, and every other
 * hook returns a neutral default. Per-property hooks either pass back the caller's default
 * (IsVisible, GetLabel, GetEditorType) or return null to mean no override. The async hooks
 * complete at once, and Save reports success, so a save flow finishes even when a subclass
 * persists nothing. EditObject is fixed at construction, and it is the object the hooks describe.
 */
using System.Xml.Serialization;
using System.Threading.Tasks;
using System.Threading;

namespace AlveMex.Data
{
    public abstract class DefaultEditor : IEditor
    {
        #region editor overides
        public abstract string Title { get; }
        #endregion

        #region local editor overides
        public object EditObject { get; }

        public virtual bool AlertIfChangesOnBack { get { return false; } }

        public virtual bool AutoSave { get { return false; } }
        #endregion

        #region constructor
        /// <summary>
        /// editObject is stored as given, with no null check here; GenericObjectEditor's
        /// constructor then calls GetType on it.
        /// </summary>
        public DefaultEditor(object editObject)
        {
            EditObject = editObject;
        }
        #endregion

        #region methods
        public virtual string GetDescription() { return null; }

        public virtual string GetGroupOwner() { return null; }

        public virtual object GetGroupValue(string propertyName) { return null; }

        public virtual CollectionForEditor GetItemsSource(string propertyName) { return null; }

        public virtual string[] GetDependencies(string propertyName) { return null; }

        public virtual bool IsVisible(string propertyName, bool visible) { return visible; }

        public virtual string GetLabel(string propertyName, string defaultLabel) { return defaultLabel; }

        public virtual bool ValidateName(string name) { return true; }

        public virtual ListViewParameters GetListViewParameters(string propertyName) { return null; }

        public virtual EditorType GetEditorType(string propertyName, EditorType defaultEditorType) { return defaultEditorType; }

        public virtual void OnAppearing() {}

        /// <summary>
        /// Task.FromResult(0) is an already-completed Task, so awaiting PrepareSave or Delete
        /// returns immediately.
        /// </summary>
        public virtual Task PrepareSave(CancellationToken cancellationToken) { return Task.FromResult(0); }

        public virtual Task Delete(CancellationToken cancellationToken) { return Task.FromResult(0); }

        /// <summary>
        /// Returning true lets the caller treat the save as successful when a subclass has nothing
        /// to write.
        /// </summary>
        public virtual Task<bool> Save(CancellationToken cancellationToken) { return Task.FromResult(true); }

        public virtual void OnClose(EditorResult result) { }
        #endregion

        #region Events
        public virtual void OnPresented(IEditorPresenter presenter) { }
        #endregion
    }
}
