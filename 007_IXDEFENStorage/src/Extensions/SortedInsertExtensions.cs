/*
 * Inserts an item into a list that must already be ordered by the selected key, using binary
 * search for the position so the order is kept. The comparer defaults to Comparer<TKey>.Default,
 * and the returned value is the index where the item was placed.
 */
using System;
using System.Collections.Generic;

namespace IXDEFEN.Storage.Extensions
{
	internal static class SortedInsertExtensions
	{
		public static int InsertSortedBy<T, TKey>(
			this IList<T> list,
			T item,
			Func<T, TKey> keySelector,
			IComparer<TKey> comparer = null,
			bool insertAfterEquals = true)
		{
			if (list == null)
			{
				throw new ArgumentNullException(nameof(list));
			}

			if (keySelector == null)
			{
				throw new ArgumentNullException(nameof(keySelector));
			}

			comparer = comparer ?? Comparer<TKey>.Default;

			var key = keySelector(item);
			var minIndex = 0;
			var maxIndexExclusive = list.Count;

			while (minIndex < maxIndexExclusive)
			{
				// The midpoint is taken as min plus half the span rather than (min + max) / 2, so
				// the sum cannot overflow; an empty list skips the loop and inserts at 0.
				var middleIndex = minIndex + ((maxIndexExclusive - minIndex) >> 1);
				var compareValue = comparer.Compare(keySelector(list[middleIndex]), key);

				// With insertAfterEquals the search moves past equal keys, so the item goes after
				// them: keys [1,3,3,5] with key 3 give index 3, or index 1 when the flag is false.
				if (compareValue < 0 || (insertAfterEquals && compareValue == 0))
				{
					minIndex = middleIndex + 1; // middle is too low so search upper half
				}
				else
				{
					maxIndexExclusive = middleIndex; // middle is too high so search lower half
				}
			}

			list.Insert(minIndex, item);
			return minIndex;
		}
	}
}
