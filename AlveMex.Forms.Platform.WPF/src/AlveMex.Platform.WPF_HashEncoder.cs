/*
 * Maps an items-layout orientation to a WPF orientation, with Vertical as the default. It also
 * gives an ICollectionView a count and an index lookup, both done by enumerating the view.
 */
using System.ComponentModel;
using Xamarin.Forms;

internal static class LayoutExtensions
{
	public static System.Windows.Controls.Orientation ToWindowsOrientation(this ItemsLayoutOrientation layoutOrientation)
	{
		switch (layoutOrientation)
		{
			case ItemsLayoutOrientation.Horizontal:
				return System.Windows.Controls.Orientation.Horizontal;
			case ItemsLayoutOrientation.Vertical:
				return System.Windows.Controls.Orientation.Vertical;
			default:
				return System.Windows.Controls.Orientation.Vertical;
		}
	}

	/// <summary>
	/// The whole view is walked on every call, so the cost grows with the item count. The count
	/// reflects whatever the view enumerates.
	/// </summary>
	public static int Count(this ICollectionView thisObj)
	{
		var count = 0;
		foreach (var item in thisObj)
			count += 1;

		return count;
	}

	/// <summary>
	/// Returns null when the index is negative or past the end. For example, index 3 in a 3-item
	/// view returns null.
	/// </summary>
	public static object ElementAt(this ICollectionView thisObj, int index)
	{
		var count = 0;
		foreach (var item in thisObj)
		{
			if (count == index)
				return item;
			count += 1;
		}

		return null;
	}
}
