/*
 * An IList that can also move an item, bracket changes between BeginUpdate and EndUpdate, and
 * raise a reset event, and EndUpdate's raiseCollectionChanged defaults to true.
 */
namespace AlveMex.Data
{
    using System.Collections;

    public interface IItemCollection : IList
    {
        void Move(int oldIndex, int newIndex);

        void BeginUpdate();

        void EndUpdate(bool raiseCollectionChanged = true);

        void RaiseCollectionResetEvent();
    }
}
