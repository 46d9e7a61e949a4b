/*
 * Runs an action on a new thread set to a single-threaded apartment and exposes its outcome as a
 * Task through a TaskCompletionSource.
 */
namespace IXDEFEN.Threading {
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public static class STATask {
        public static Task Run(Action action) {
            return Run(action, default(CancellationToken));
        }
        public static Task Run(Action action, CancellationToken cancellationToken) {
            var tcs = new TaskCompletionSource<object?>();

            var thread = new Thread(() => {
                try {
                    action();
                    tcs.SetResult(null);
                }
                catch (OperationCanceledException e1) when (e1.CancellationToken.Equals(cancellationToken)) {
                    tcs.SetCanceled();
                }
                catch (Exception exc) {
                    tcs.SetException(exc);
                }
            });
            // Apartment state must be set before the thread starts for it to take effect.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            return tcs.Task;
        }
    }
}
