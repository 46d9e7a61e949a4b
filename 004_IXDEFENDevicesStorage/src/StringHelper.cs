/*
 * Splits a buffer of null-terminated strings, stopping at an empty string or a missing terminator.
 */
using System;
using System.Collections.Generic;

namespace IXDEFEN.Devices.Storage
{
	internal static class StringHelper
	{
		public static IEnumerable<string> FromNullSeparated(char[] chars, int length)
		{
			var list = new List<string>();
			var index = 0;
			while (index < length)
			{
				var nullIndex = Array.IndexOf(chars, '\0', index);
				// Example: "a\0bc\0\0" yields "a" and "bc", then stops at index 5 because the
				// terminator sits at the current index.
				if (nullIndex == -1 || nullIndex == index)
				{
					break;
				}

				var name = new String(chars, index, nullIndex - index);
				list.Add(name);
				index = nullIndex + 1;
			}
			return list;
		}
	}
}
