/*
 * Removes the first occurrence of each given item and reports whether anything was removed.
 */
using System.Collections.Generic;

namespace IXDEFEN.Devices.Storage
{
	internal static class ListExtensions
	{
		public static bool RemoveRange<T>(this List<T> list, IEnumerable<T> items)
		{
			var anyItemRemoved = false;
			foreach (var item in items)
			{
				// Remove is evaluated first, so the || short-circuit never skips it.
				anyItemRemoved = list.Remove(item) || anyItemRemoved;
			}

			return anyItemRemoved;
		}
	}
}
