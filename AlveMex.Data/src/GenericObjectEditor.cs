/*
 * Editor for an arbitrary object that adds only a title: either the one passed in or the short
 * name of the object's runtime type.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class GenericObjectEditor : DefaultEditor
    {
        #region properties
        public string ObjectTitle { get; }
        #endregion

        #region constructor
        public GenericObjectEditor(object editObject, string title = null) 
            : base(editObject)
        {
            // An empty title counts as none, so a List<int> given "" shows "List`1".
            ObjectTitle = !string.IsNullOrEmpty(title) ? title : editObject.GetType().Name;
        }
        #endregion

        #region editor overides
        public override string Title { get { return ObjectTitle; } }
        #endregion
    }
}
