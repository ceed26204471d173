/*
 * Lets a CollectionView reorder one item directly in its bound item collection.
 */
using AlveMex.Data;

internal static class CollectionViewExtensions
{
	internal static void MoveItem(this Xamarin.Forms.CollectionView self, int fromIndex, int toIndex)
	{
		// Any other ItemsSource type, or null, turns the move into a silent no-op.
		var items = self.ItemsSource as IItemCollection;
		if (items != null)
		{
			items.BeginUpdate();
			items.Move(fromIndex, toIndex);
			items.EndUpdate(false);
		}
	}
}
