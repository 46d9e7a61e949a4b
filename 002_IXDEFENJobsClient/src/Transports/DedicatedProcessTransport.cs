/*
 * Runs a worker executable as a child process and uses its redirected standard input and output as
 * the streams of the base transport. Leaving idle starts the worker if none is alive. Entering
 * idle or disposing stops it by closing its standard input and waiting up to a timeout. OnExitIdle
 * must run before the streams are used, because both stream properties read the current process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Microsoft.Extensions.Logging;
using IXDEFEN.Jobs.Core;
using IXDEFEN.Jobs.Core.Transports;

namespace IXDEFEN.Jobs.Client.Transports
{
   public class DedicatedProcessTransport : StreamTransportBase, ITransportIdle
   {
      #region fields

      /// <summary>
      /// Shared by all instances; Interlocked.Increment gives each transport a distinct log ID,
      /// starting at 1.
      /// </summary>
      private static int _transportIDCounter = 0;
      private readonly string _workerPath;
      /// <summary>
      /// Defaults to 60 seconds; Timeout.InfiniteTimeSpan waits without limit.
      /// </summary>
      private readonly TimeSpan _workerShutdownTimeout;
      private readonly int _transportID = Interlocked.Increment(ref _transportIDCounter);
      private Process _workerProcess;
      /// <summary>
      /// True only after Start has run on the current process object; Dispose closes stdin and
      /// waits only when it is set.
      /// </summary>
      private bool _workerProcessStarted;
      /// <summary>
      /// Starts true, so no worker exists until OnExitIdle runs.
      /// </summary>
      private volatile bool _isIdle = true;

      #endregion

      #region constructors

      public DedicatedProcessTransport(
         string workerPath,
         TimeSpan? workerDisposeTimeout = null,
         ILoggerFactory loggerFactory = null) : base(loggerFactory)
      {
         _workerPath = workerPath;
         _workerShutdownTimeout = workerDisposeTimeout ?? TimeSpan.FromSeconds(60);
         Logger.LogDebug("{Transport} ({TransportID}) constructed for {WorkerPath}.", nameof(DedicatedProcessTransport), _transportID, workerPath);
      }

      #endregion

      #region StreamTransportBase implementation

      /// <summary>
      /// These throw NullReferenceException when no worker exists, for example before the first
      /// OnExitIdle or after OnEnterIdle.
      /// </summary>
      protected override Stream ReadingStream => _workerProcess.StandardOutput.BaseStream;
      protected override Stream WritingStream => _workerProcess.StandardInput.BaseStream;
      protected override bool IsIdle => _isIdle;

      #endregion

      #region ITransportIdle implementation

      /// <summary>
      /// Closing standard input stops the worker program, as in Dispose; disposing the Process
      /// object frees the handle only. Waiting for the exit keeps the old worker's end of stream
      /// from being taken for a stop of the next one.
      /// </summary>
      public void OnEnterIdle()
      {
         _isIdle = true;
         // With no worker this only sets the flag; a worker that has already exited skips the
         // close and wait and is only disposed.
         if (_workerProcess is not null)
         {
            if (!_workerProcess.HasExited)
            {
               _workerProcess.StandardInput.Close();
               WaitForWorkerExit(_workerShutdownTimeout);
            }
            _workerProcess.Dispose();
            _workerProcess = null;
            _workerProcessStarted = false;
         }
      }

      /// <summary>
      /// A worker that exited while active is disposed and replaced; a live one is kept, so
      /// repeated calls start at most one process.
      /// </summary>
      public void OnExitIdle()
      {
         _isIdle = false;
         if (_workerProcess is not null && _workerProcess.HasExited)
         {
            _workerProcess.Dispose();
            _workerProcess = null;
            _workerProcessStarted = false;
         }
         if (_workerProcess is null)
         {
            Logger.LogDebug("Starting process...");
            _workerProcess = new Process
            {
               StartInfo = new ProcessStartInfo
               {
                  FileName = _workerPath,
                  WorkingDirectory = Path.GetDirectoryName(_workerPath),
                  Arguments = "TRANSPORT STDIO",
                  UseShellExecute = false,
                  RedirectStandardInput = true,
                  RedirectStandardOutput = true,
                  CreateNoWindow = true,
                  WindowStyle = ProcessWindowStyle.Hidden
               },
            };
            _workerProcess.Start();
            _workerProcessStarted = true;
            // The read loop starts only after Start, so ReadingStream already has a process behind
            // it.
            StartReadLoop();
         }
      }

      #endregion

      #region Disposable implementation

      protected override void Dispose(bool disposing)
      {
         Logger.LogDebug("Transport disposing.");
         if (_workerProcess is not null)
         {
            if (_workerProcessStarted && !_workerProcess.HasExited)
            {
               Logger.LogDebug("Closing stdin to signal worker shutdown.");
               // A Close failure is logged at debug level and shutdown continues; a wait timeout
               // only logs a warning before the handle is disposed.
               try
               {
                  _workerProcess.StandardInput.Close();
               }
               catch (Exception ex)
               {
                  Logger.LogDebug(ex, "Closing worker stdin failed (worker likely already exited).");
               }
               Logger.LogDebug("Waiting for worker exit.");
               if (!WaitForWorkerExit(_workerShutdownTimeout))
               {
                  Logger.LogWarning(
                     "Worker did not exit within {WorkerShutdownTimeout}; closing pipes and proceeding with shutdown.",
                     _workerShutdownTimeout);
               }
            }

            Logger.LogDebug("Disposing worker process handle.");
            _workerProcess.Dispose();
            _workerProcess = null;
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Turns the TimeSpan into the int milliseconds WaitForExit takes: InfiniteTimeSpan maps to
      /// Timeout.Infinite, and other spans are clamped to 0..int.MaxValue. For example, 60 s
      /// becomes 60000, while 30 days (2,592,000,000 ms) becomes 2,147,483,647. It returns false if
      /// the worker is still running when the wait ends.
      /// </summary>
      private bool WaitForWorkerExit(TimeSpan timeout)
      {
         if (timeout == Timeout.InfiniteTimeSpan)
            return _workerProcess.WaitForExit(Timeout.Infinite);
         var ms = (long)timeout.TotalMilliseconds;
         var capped = ms > int.MaxValue ? int.MaxValue : (int)Math.Max(0L, ms);
         return _workerProcess.WaitForExit(capped);
      }

      #endregion
   }
}
