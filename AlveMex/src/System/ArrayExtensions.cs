/*
 * Generic array helpers: IndexOf finds the first position where a whole sequence of elements
 * matches, and SubArray copies a range into a new array.
 */
namespace System
{
	internal static class ArrayExtensions
	{
		public static int IndexOf<T>(this T[] buff, T[] search) where T : IEquatable<T>
		{
			// For buff {1,2,3,2,3} and search {2,3} this returns 1; the bound skips starts too
			// late to fit the search.
			for (int start = 0; start <= buff.Length - search.Length; start++) {
				if (buff[start].Equals(search[0])) {
					int matched = 1;
					for (; matched < search.Length; matched++) {
						if (!buff[start + matched].Equals(search[matched])) {
							break;
						}
					}

					if (matched == search.Length) {
						return start;
					}
				}
			}

			return -1;
		}

		public static T[] SubArray<T>(this T[] data, int index, int length)
		{
			var result = new T[length];
			Array.Copy(data, index, result, 0, length);
			return result;
		}
	}
}
