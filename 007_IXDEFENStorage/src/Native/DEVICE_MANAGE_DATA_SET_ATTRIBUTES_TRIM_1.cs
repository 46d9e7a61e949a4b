/*
 * Builds a data-set management request that trims one byte range. It holds a header followed by a
 * single range, laid out sequentially so both travel as one buffer.
 */
using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.Storage.Native
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct DEVICE_MANAGE_DATA_SET_ATTRIBUTES_TRIM_1
	{
		public DEVICE_MANAGE_DATA_SET_ATTRIBUTES Header;
		public DEVICE_DATA_SET_RANGE Range1;

		public DEVICE_MANAGE_DATA_SET_ATTRIBUTES_TRIM_1(long startingOffset, ulong length)
		{
			// DataSetRangesOffset comes from the struct's own layout, so it always points at
			// Range1, and DataSetRangesLength covers exactly one range.
			Header = new DEVICE_MANAGE_DATA_SET_ATTRIBUTES
			{
				Size = (uint)Marshal.SizeOf(typeof(DEVICE_MANAGE_DATA_SET_ATTRIBUTES)),
				Action = DeviceDsmAction.Trim,
				DataSetRangesOffset = (uint)Marshal.OffsetOf(typeof(DEVICE_MANAGE_DATA_SET_ATTRIBUTES_TRIM_1), nameof(Range1)),
				DataSetRangesLength = (uint)Marshal.SizeOf(typeof(DEVICE_DATA_SET_RANGE))
			};

			Range1 = new DEVICE_DATA_SET_RANGE
			{
				StartingOffset = startingOffset,
				LengthInBytes = length
			};
		}
	}
}
