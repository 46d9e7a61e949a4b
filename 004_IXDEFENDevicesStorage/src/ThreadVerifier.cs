/*
 * Logs a trace warning naming the calling member when run on managed thread ID 1; it never throws.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;

namespace IXDEFEN.Devices.Storage
{
	internal static class ThreadVerifier
	{
		public static void AssertIsInBackgroundThread([CallerMemberName] string callerName = null)
		{
			if (Thread.CurrentThread.ManagedThreadId == 1)
			{
				Trace.TraceWarning($"{callerName} should be called from a background thread.");
			}
		}
	}
}
