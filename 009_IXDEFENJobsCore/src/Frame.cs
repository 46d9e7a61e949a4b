/*
 * Builds a wire frame from a protobuf message. The message is packed into Any, a fixed-size header
 * recording the packed size is written as raw bytes, and the packed data follows it.
 */
using System;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;

namespace IXDEFEN.Jobs.Core
{
	public static class Frame
	{
		public static byte[] FromMessage(IMessage message)
		{
			var any = Any.Pack(message);
			var dataSize = any.CalculateSize();
			// Checked before allocating, so an oversized message fails without building the
			// buffer.
			if (dataSize > FrameHeader.MaximumFrameDataSize)
				throw new ArgumentException($"Message size {dataSize} exceeds maximum frame data size {FrameHeader.MaximumFrameDataSize}.");

			var header = new FrameHeader
			{
				Magic = FrameHeader.ExpectedMagic,
				Version = FrameHeader.ExpectedVersion,
				Flags = 0,
				DataSize = dataSize,
			};

			// The header length is the struct's in-memory size, so the reading side must use the
			// same layout.
			var headerSize = System.Runtime.CompilerServices.Unsafe.SizeOf<FrameHeader>();
			var frame = new byte[headerSize + dataSize];

			System.Runtime.InteropServices.MemoryMarshal.Write(frame.AsSpan(0, headerSize), ref header);
			any.WriteTo(frame.AsSpan(headerSize, dataSize));

			return frame;
		}
	}
}
