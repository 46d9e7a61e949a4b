using System;
using System.Threading.Tasks;

namespace IXDEFEN.Storage.Queues
{
    /// <summary>
    /// The part both queues share: results and failures of the posted work come back through the
    /// returned task; VerifyIsInQueue throws TException off the queue's thread.
    /// </summary>
    internal abstract class QueueBase<TException> : IQueue
        where TException : Exception, new()
    {
        public abstract bool IsInQueue { get; }

        protected abstract void Post(Action action);

        public void VerifyIsInQueue()
        {
            if (!IsInQueue)
            {
                throw new TException();
            }
        }

        public Task<T> InvokeAsync<T>(Func<T> func)
        {
            var completion = new TaskCompletionSource<T>();
            // The try catches every exception from func, so a failing item faults only its own
            // task and the queue keeps running.
            Post(() =>
            {
                try
                {
                    // Continuations of the returned task may run inline here, on the queue's
                    // thread.
                    completion.SetResult(func());
                }
                catch (Exception exception)
                {
                    completion.SetException(exception);
                }
            });
            return completion.Task;
        }

        public Task InvokeAsync(Action action)
        {
            // The action is wrapped as a function that returns null, so one path handles both
            // overloads.
            return InvokeAsync(new Func<object>(() =>
            {
                action();
                return null;
            }));
        }

        public Task InvokeAsync(Func<Task> func)
        {
            // The outer task only yields the inner task; Unwrap follows that inner task to its
            // end.
            return InvokeAsync<Task>(func).Unwrap();
        }

        public Task<T> InvokeAsync<T>(Func<Task<T>> func)
        {
            return InvokeAsync<Task<T>>(func).Unwrap();
        }
    }
}
