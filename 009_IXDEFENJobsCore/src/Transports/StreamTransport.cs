/*
 * Carries frames over a pair of subclass-supplied streams. Sending writes a whole frame and
 * flushes it, while reading runs as a chain in which each received frame starts the next read.
 * Each frame is a fixed-size header, validated by FrameHeader.FromBytes, followed by the payload
 * it sizes. A closed stream, a zero-size header, cancellation or an IO error raises Stopped, and
 * disposing cancels reading.
 */
using IXDEFEN.Core;
using System;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace IXDEFEN.Jobs.Core.Transports
{
	public abstract class StreamTransport : Disposable, ITransport
	{
		/// <summary>
		/// Shared by every read in the chain; cancelling it on dispose ends the chain.
		/// </summary>
		readonly CancellationTokenSource _readCancellationTokenSource = new CancellationTokenSource();

		#region Events ////////////////////////////////////////////////////////

		public event EventHandler<FrameEventArgs> ReceivedFrame;
		public event EventHandler Stopped;

		#endregion

		#region Properties ////////////////////////////////////////////////////

		protected abstract Stream ReadingStream { get; }
		protected abstract Stream WritingStream { get; }

		#endregion

		#region Methods ///////////////////////////////////////////////////////

		protected override void Dispose(bool disposing)
		{
			_readCancellationTokenSource.Cancel();
		}

		public virtual void Start()
		{
			// Not awaited: returns at the first pending read, and later frames arrive through
			// ReceivedFrame.
			ReadNextFrameAsync();
		}

		public async Task SendFrameAsync(byte[] frame)
		{
			await WritingStream.WriteAsync(frame, 0, frame.Length);
			await WritingStream.FlushAsync();
		}

		async Task<FrameHeader?> TryReadFrameHeader()
		{
			var headerBytes = new byte[Unsafe.SizeOf<FrameHeader>()];
			// A read may return part of the header, so reads repeat until it is whole; a stream
			// that ends mid-header is an end-of-stream error.
			var bytesRead = await ReadingStream.ReadAsync(headerBytes, 0, headerBytes.Length, _readCancellationTokenSource.Token);
			// Zero bytes before any header byte, or cancellation, gives null instead of an error.
			if (bytesRead == 0 || _readCancellationTokenSource.Token.IsCancellationRequested)
				return default;
			bytesRead = await ReadRestAsync(headerBytes, bytesRead);
			if (bytesRead != headerBytes.Length)
				throw new EndOfStreamException($"Unexpected frame prefix length: {bytesRead}.");

			return FrameHeader.FromBytes(headerBytes);
		}

		/// <summary>
		/// Reads on until the buffer is full or the stream ends; returns the bytes now in it.
		/// </summary>
		async Task<int> ReadRestAsync(byte[] buffer, int bytesRead)
		{
			while (bytesRead < buffer.Length)
			{
				// Each read asks only for the remaining space; a zero result means the stream
				// ended.
				var chunk = await ReadingStream.ReadAsync(buffer, bytesRead, buffer.Length - bytesRead, _readCancellationTokenSource.Token);
				if (chunk == 0)
					break;
				bytesRead += chunk;
			}
			return bytesRead;
		}

		async Task ReadNextFrameAsync()
		{
			try
			{
				var frameHeader = await TryReadFrameHeader();

				// the remote endpoint closed the pipe
				if (frameHeader == null || frameHeader.Value.DataSize == 0)
				{
					Stopped?.Invoke(this, EventArgs.Empty);
					return;
				}

				await ReadFrameContents(frameHeader.Value.DataSize);
			}
			catch (IOException)
			{
				Stopped?.Invoke(this, EventArgs.Empty);
				// Stopped fires before rethrowing, which also covers a stream that ends mid-header
				// or mid-payload, since EndOfStreamException is an IOException.
				throw;
			}
		}

		async Task ReadFrameContents(int frameSize)
		{
			var frame = new byte[frameSize];
			// As with the header, the payload of up to 5 MB may arrive over several reads.
			var bytesRead = await ReadingStream.ReadAsync(frame, 0, frame.Length, _readCancellationTokenSource.Token);
			if (bytesRead == 0 || _readCancellationTokenSource.Token.IsCancellationRequested)
			{
				Stopped?.Invoke(this, EventArgs.Empty);
				return;
			}
			bytesRead = await ReadRestAsync(frame, bytesRead);
			if (bytesRead != frame.Length)
				throw new EndOfStreamException($"Unexpected frame length: {bytesRead}.");

			try
			{
				// Handler exceptions are caught and traced, so one bad frame does not end the read
				// chain.
				ReceivedFrame?.Invoke(this, new FrameEventArgs(frame));
			}
			catch (Exception ex)
			{
				Trace.WriteLine($"{GetType().Name}: Error processing recevied data: {ex.Message}");
			}

			// Reading continues through a fresh call instead of a loop, so each frame's handler
			// runs before the next read begins.
			if (!_readCancellationTokenSource.IsCancellationRequested)
				ReadNextFrameAsync();
		}

		#endregion
	}
}
