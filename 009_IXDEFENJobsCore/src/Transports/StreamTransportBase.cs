/*
 * Carries Protobuf frames over a pair of streams supplied by a derived class, writing each frame
 * as a varint length prefix followed by its encoded bytes. Each send writes the prefix and body
 * under a single-slot semaphore, so concurrent senders never interleave. A derived class starts
 * the background read loop. The loop decodes prefixes, reads exact bodies, parses frames and
 * raises ReceivedFrame. It stops when the stream ends, a declared length is too large, a read
 * fails or Dispose cancels the shared token, then raises Stopped unless IsIdle is true.
 */
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using IXDEFEN.Core;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace IXDEFEN.Jobs.Core.Transports
{
   public abstract class StreamTransportBase : Disposable, ITransport
   {
      protected StreamTransportBase(ILoggerFactory loggerFactory = null)
      {
         Logger = loggerFactory?.CreateLogger(GetType()) ?? NullLogger.Instance;
      }

      protected ILogger Logger { get; }

      /// <summary>
      /// Dispose and every read share this source, so cancelling it ends the read loop at its next
      /// check or pending read.
      /// </summary>
      private readonly CancellationTokenSource _readCancellationTokenSource = new CancellationTokenSource();

      /// <summary>
      ///    Serializes writes. StreamTransportBase writes all of a frame's bytes under one lock
      ///    so concurrent callers cannot interleave bytes.
      /// </summary>
      private readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1, 1);

      /// <summary>
      /// This only cancels reading; it does not close ReadingStream or WritingStream.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         Logger.LogDebug("Cancelling read.");
         _readCancellationTokenSource.Cancel();
      }

      /// <summary>
      ///    True when the transport should not raise <see cref="Stopped"/> when the read loop exits.
      /// </summary>
      protected virtual bool IsIdle => false;
      public virtual void Start() { }
      public event EventHandler<FrameEventArgs> ReceivedFrame;
      public event EventHandler Stopped;

      /// <summary>
      /// Derived classes call this once their streams are ready. The loop reports its end through
      /// Stopped and logs, not through the returned task.
      /// </summary>
      protected void StartReadLoop()
      {
         // Deliberately discarded.
         _ = ReadLoopAsync();
      }

      public async Task SendFrameAsync(Framework.Frame frame, int channel)
      {
         if (frame == null) throw new ArgumentNullException(nameof(frame));
         var frameBytes = frame.ToByteArray();
         // The size is checked before the lock is taken, so an oversized frame throws without
         // writing anything.
         if (frameBytes.Length > FrameInfo.MaximumFrameSize)
            throw new ArgumentException($"Frame size {frameBytes.Length} exceeds maximum {FrameInfo.MaximumFrameSize}.", nameof(frame));

         // A uint32 varint needs at most five bytes at seven bits each. A 300-byte frame encodes
         // as 0xAC 0x02, giving a prefixLength of 2.
         var prefixBuffer = new byte[5];
         int prefixLength;
         using (var prefixStream = new CodedOutputStream(prefixBuffer))
         {
            prefixStream.WriteUInt32((uint) frameBytes.Length);
            prefixStream.Flush();
            prefixLength = (int) prefixStream.Position;
         }

         // The prefix, body and flush all happen under the lock. Releasing it in finally keeps the
         // next sender from blocking forever after a failed write.
         await _writeLock.WaitAsync();
         try
         {
            await WritingStream.WriteAsync(prefixBuffer, 0, prefixLength);
            await WritingStream.WriteAsync(frameBytes, 0, frameBytes.Length);
            await WritingStream.FlushAsync();
         }
         finally
         {
            _writeLock.Release();
         }
      }

      private async Task ReadLoopAsync()
      {
         try
         {
            while (!_readCancellationTokenSource.IsCancellationRequested)
            {
               var lengthValue = await TryReadVarintAsync();
               if (lengthValue == null)
               {
                  Logger.LogDebug("Stream closed.");
                  break;
               }

               if (lengthValue > FrameInfo.MaximumFrameSize)
               {
                  Logger.LogWarning("Frame length {FrameLength} exceeds maximum {MaximumFrameSize}; treating as transport error.", lengthValue, FrameInfo.MaximumFrameSize);
                  break;
               }

               // The cap check above keeps this cast and allocation within 1 MiB.
               var body = new byte[(int) lengthValue.Value];
               var read = 0;
               var eof = false;
               // ReadAsync may return fewer bytes than requested, so this loops until the body is
               // full or a read returns zero.
               while (read < body.Length)
               {
                  var chunk = await ReadingStream.ReadAsync(body, read, body.Length - read, _readCancellationTokenSource.Token);
                  if (chunk == 0)
                  {
                     eof = true;
                     break;
                  }

                  read += chunk;
               }

               if (eof)
               {
                  Logger.LogDebug("Stream closed mid-frame.");
                  break;
               }

               // This keeps a frame that finished reading just as Dispose ran from being
               // dispatched.
               if (_readCancellationTokenSource.IsCancellationRequested) break;

               try
               {
                  var frame = Framework.Frame.Parser.ParseFrom(body);
                  ReceivedFrame?.Invoke(this, new FrameEventArgs(frame, 0));
               }
               catch (Exception ex)
               {
                  // The body was fully consumed, so the stream stays aligned on the next prefix
                  // and the loop continues.
                  Logger.LogWarning(ex, "Error processing received frame.");
               }
            }
         }
         catch (OperationCanceledException)
         {
         }
         catch (IOException ex)
         {
            // A truncated prefix throws EndOfStreamException, which is an IOException, so the loop
            // ends here with a debug log.
            Logger.LogDebug(ex, "Read failed.");
         }

         // Idle transports do not raise Stopped when the read loop exits.
         if (!IsIdle) Stopped?.Invoke(this, EventArgs.Empty);
      }

      /// <summary>
      ///    Reads the next varint UInt32 length prefix from ReadingStream.
      ///    Returns null if the stream ended cleanly before any byte was read.
      ///    Throws EndOfStreamException if the stream ended mid-varint (truncated prefix).
      ///    Throws InvalidDataException if the varint exceeds 5 bytes (>4GB declared length).
      /// </summary>
      private async Task<uint?> TryReadVarintAsync()
      {
         uint result = 0;
         var shift = 0;
         var buf = new byte[1];
         for (var i = 0; i < 5; i++)
         {
            var read = await ReadingStream.ReadAsync(buf, 0, 1, _readCancellationTokenSource.Token);
            if (read == 0)
            {
               if (i == 0) return null; // clean EOF before prefix
               throw new EndOfStreamException("Stream ended mid-varint.");
            }

            var b = buf[0];
            // The low seven bits carry data and the high bit marks continuation. For 0xAC then
            // 0x02: 44 is added, then 2 shifted by 7 adds 256, giving 300.
            result |= (uint) (b & 0x7F) << shift;
            if ((b & 0x80) == 0) return result;
            shift += 7;
         }

         throw new InvalidDataException("Varint too long for uint32 length prefix.");
      }

      /// <summary>
      /// Both streams must be available whenever StartReadLoop or SendFrameAsync is called.
      /// </summary>
      protected abstract Stream ReadingStream { get; }
      protected abstract Stream WritingStream { get; }
   }
}
