using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace IXDEFEN.Jobs.Core
{
	public struct FrameHeader
	{
		internal const int OneMB = 1024 * 1024; // 1 MB
		/// <summary>
		/// The maximum amount of data that a frame can carry.
		/// </summary>
		/// <remarks>
		/// ProtoBuf theoretically allows a message size of around 2 GB, which is the maximum of int32.
		/// However, practically, the maximum message size (to avoid OutOfMemoryException) might be 2GB / 2 => 1 GB.
		/// This limit can cause memory pressure if concurrent messages are in play. For example
		/// 100 concurrent queries from different clients would take a total of 100 GB. Therefore
		/// a more reasonable limit should be less than the specific message but within the int32
		/// range.
		/// </remarks>
		internal const int MaximumFrameDataSize = 5 * 1024 * 1024; // 5 MB

		public const int ExpectedMagic = 0x4F57434A; // 'OWCJ'
		public const int ExpectedVersion = 1;

		/// <summary>
		/// Field order and types define the wire layout: 4+2+2+4 = 12 bytes, read and written in
		/// machine byte order.
		/// </summary>
		public int Magic;
		public short Version;
		public short Flags;
		public int DataSize;

		public static FrameHeader FromBytes(byte[] bytes)
		{
			// Only the first 12 bytes are read; any extra bytes are ignored.
			if (bytes.Length < Unsafe.SizeOf<FrameHeader>())
				throw new InvalidOperationException($"Frame header must be at least {Unsafe.SizeOf<FrameHeader>()} bytes.");

			// Reinterprets the raw bytes directly as the struct, so the layout must match the
			// sender's byte for byte.
			var header = MemoryMarshal.Cast<byte, FrameHeader>(bytes)[0];
			if (header.Magic != ExpectedMagic)
				throw new InvalidOperationException($"Invalid frame magic: {header.Magic}.");
			if (header.Version != ExpectedVersion)
				throw new InvalidOperationException($"Invalid frame version: {header.Version}.");
			// No flags are defined yet, so any nonzero value is rejected.
			if (header.Flags != 0)
				throw new InvalidOperationException($"Unexpected frame flags: {header.Flags}.");
			// A zero size passes here; the transport treats it as the end of the stream.
			if (header.DataSize < 0 || header.DataSize > MaximumFrameDataSize)
				throw new InvalidOperationException($"Invalid frame size: {header.DataSize}.");

			return header;
		}
	}
}
