namespace Xamarin.Forms.Extended
{
    /// <summary>
    /// oldIndex and newIndex are positions in the given collection view.
    /// </summary>
    public interface IMoveItemDelegate
    {
        void MoveItem(ExtendedCollectionView collection, int oldIndex, int newIndex);
    }
}
