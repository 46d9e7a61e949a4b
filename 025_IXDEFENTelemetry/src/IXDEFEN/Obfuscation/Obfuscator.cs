using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace IXDEFEN.Obfuscation
{
	internal static class Obfuscator
	{
		private const byte FormatMarker = 0x25;

		internal static async Task<byte[]> DeobfuscateAsync(byte[] input)
		{
			using (var inputStream = new MemoryStream(input))
			{
				if (inputStream.ReadByte() != FormatMarker)
					throw new InvalidOperationException("Invalid format.");

				// The seed is read in BitConverter's machine byte order, which matches
				// WriteInt32Async on a platform with the same byte order.
				int seed = await inputStream.ReadInt32Async();
				var random = new StableRandom(seed);
				var decodedData = new List<byte>();

				while (inputStream.Position < inputStream.Length)
				{
					int randomChunkLength = inputStream.ReadByte();
					random.SkipByte();
					inputStream.Position += randomChunkLength;
					random.SkipBytes(randomChunkLength);

					int dataChunkLength = inputStream.ReadByte();
					random.SkipByte();
					var dataChunk = new byte[dataChunkLength];
					await inputStream.ReadAsync(dataChunk, 0, dataChunk.Length, CancellationToken.None);

					// Example: for a data chunk of 3 bytes, the next three generator outputs are
					// XORed in again, which undoes the identical masking applied when encoding.
					for (int i = 0; i < dataChunkLength; i++)
						dataChunk[i] ^= random.NextByte();

					decodedData.AddRange(dataChunk);
				}

				return decodedData.ToArray();
			}
		}

		internal static async Task<byte[]> ObfuscateAsync(byte[] input)
		{
			var outputStream = new MemoryStream();
			await outputStream.WriteByteAsync(FormatMarker);

			// A fresh seed per call means encoding the same input twice gives different bytes;
			// only the stored seed makes decoding possible.
			int seed = new Random().Next();
			var random = new StableRandom(seed);
			await outputStream.WriteInt32Async(seed);

			int inputOffset = 0;
			while (inputOffset < input.Length)
			{
				// Next(1, 16) gives 1 to 15, so both lengths fit in the single byte written for
				// them and every pass emits at least one padding byte.
				int randomChunkLength = random.Next(1, 16);
				await outputStream.WriteByteAsync((byte)randomChunkLength);
				byte[] randomChunk = random.NextBytes(randomChunkLength);
				await outputStream.WriteAsync(randomChunk, 0, randomChunk.Length, CancellationToken.None);

				int remaining = input.Length - inputOffset;
				// The last chunk is cut to what remains: with 20 input bytes, a first draw of 12
				// leaves 8, so a second draw of 14 still yields a chunk of 8.
				int dataChunkLength = Math.Min(random.Next(1, 16), remaining);
				await outputStream.WriteByteAsync((byte)dataChunkLength);

				var dataChunk = new byte[dataChunkLength];
				for (int i = 0; i < dataChunkLength; i++)
					dataChunk[i] = (byte)(input[inputOffset + i] ^ random.NextByte());

				await outputStream.WriteAsync(dataChunk, 0, dataChunk.Length, CancellationToken.None);
				inputOffset += dataChunkLength;
			}

			return outputStream.ToArray();
		}
	}

	internal class StableRandom
	{
		private uint _state;

		public StableRandom() : this(new Random().Next())
		{
		}

		public StableRandom(int seed) : this((uint)seed)
		{
		}

		public StableRandom(uint seed)
		{
			// A zero state would keep the xorshift sequence at zero forever, so zero is replaced
			// with a fixed nonzero seed.
			if (seed == 0u)
				seed = 0xDEADBEEF;

			_state = seed;
		}

		public uint NextUInt()
		{
			uint x = _state;
			// Xorshift step with shifts 13, 17 and 5; the output depends only on the state, which
			// lets the encoder and decoder share one sequence.
			x ^= x << 13;
			x ^= x >> 17;
			x ^= x << 5;
			_state = x;
			return x;
		}

		public void SkipUInt()
		{
			NextUInt();
		}

		public int Next()
		{
			// Masks off the sign bit so the result lies in 0 to int.MaxValue.
			return (int)NextUInt() & int.MaxValue;
		}

		public void Skip()
		{
			Next();
		}

		public int Next(int maxValue)
		{
			if (maxValue <= 0)
				throw new ArgumentOutOfRangeException(nameof(maxValue));

			return (int)(NextUInt() % (uint)maxValue);
		}

		public int Next(int minValue, int maxValue)
		{
			if (minValue > maxValue)
				throw new ArgumentOutOfRangeException();

			// The upper bound is exclusive; when minValue equals maxValue the range is zero and
			// the modulo throws DivideByZeroException.
			uint range = (uint)(maxValue - minValue);
			return (int)(NextUInt() % range) + minValue;
		}

		public byte NextByte()
		{
			// Keeps only the low eight bits of Next.
			return (byte)Next();
		}

		public void SkipByte()
		{
			NextByte();
		}

		public double NextDouble()
		{
			// Divides by uint.MaxValue, so the result spans 0.0 to 1.0 inclusive.
			return NextUInt() / 4294967295.0;
		}

		public void SkipDouble()
		{
			NextDouble();
		}

		public byte[] NextBytes(int randomChunkLength)
		{
			var bytes = new byte[randomChunkLength];
			// Each byte costs one generator step, which is the count SkipBytes relies on.
			for (int i = 0; i < randomChunkLength; i++)
				bytes[i] = (byte)Next(256);

			return bytes;
		}

		public void SkipBytes(int count)
		{
			NextBytes(count);
		}
	}

	internal static class StreamExtensions
	{
		public static async Task<int> ReadInt32Async(this Stream stream)
		{
			var buffer = new byte[4];
			// A read shorter than four bytes is treated as end of stream.
			if (await stream.ReadAsync(buffer, 0, buffer.Length, CancellationToken.None) < buffer.Length)
				throw new EndOfStreamException("Unable to read a full Int32 from the stream.");

			return BitConverter.ToInt32(buffer, 0);
		}

		public static async Task WriteInt32Async(this Stream stream, int value)
		{
			byte[] bytes = BitConverter.GetBytes(value);
			await stream.WriteAsync(bytes, 0, bytes.Length, CancellationToken.None);
		}

		public static async Task WriteByteAsync(this Stream stream, byte value)
		{
			var bytes = new byte[] { value };
			await stream.WriteAsync(bytes, 0, bytes.Length, CancellationToken.None);
		}
	}

	internal static class StringObfuscator
	{
		public static async Task ObfuscateToDebuggerAsync(string input)
		{
			// Encodes the UTF-8 bytes of the string and formats them into a builder as a bracketed
			// list of hex literals.
			byte[] obfuscated = await Obfuscator.ObfuscateAsync(Encoding.UTF8.GetBytes(input));

			var builder = new StringBuilder();
			builder.Append("[ ");
			foreach (byte b in obfuscated)
				builder.Append(string.Format("0x{0:x2}, ", b));
			builder.Append("]");
		}

		/// <summary>
		/// Reverses the byte decoding and reads the result as UTF-8.
		/// </summary>
		public static async Task<string> DeobfuscateAsync(byte[] input)
		{
			byte[] decoded = await Obfuscator.DeobfuscateAsync(input);
			return Encoding.UTF8.GetString(decoded);
		}
	}
}
