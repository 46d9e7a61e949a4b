/*
 * Appends one backslash when missing, so "C:" becomes "C:\"; null, empty and "C:\" are returned
 * unchanged.
 */
using System;

namespace IXDEFEN.Devices.Storage
{
	internal static class StringExtensions
	{
		public static string EnsureTrailingBackslash(this string value)
		{
			if (String.IsNullOrEmpty(value))
			{
				return value;
			}
			if (value[value.Length - 1] != '\\')
			{
				return value + '\\';
			}
			return value;
		}
	}
}
