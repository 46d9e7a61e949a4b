/*
 * Runs an action on a new thread set to single-threaded apartment mode. It returns a task that
 * completes when the action returns, or faults with the exception it threw. Each call creates a
 * new thread that is not a background thread.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MacDriveService.Library
{
    internal static class STATask
    {
        public static Task Run(Action func)
        {
            var tcs = new TaskCompletionSource<object>();
            var thread = new Thread(() =>
            {
                try
                {
                    func();
                    tcs.SetResult(null);
                }
                catch (Exception exception)
                {
                    tcs.SetException(exception);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return tcs.Task;
        }
    }
}
