using System;
using System.Collections.Concurrent;
using System.Threading;

namespace IXDEFEN.Storage.Queues
{
    /// <summary>
    /// Runs work in order on a thread of its own (STA, for the disk service's COM objects). The
    /// thread's synchronization context posts back to the queue, so an await inside queued work
    /// continues on this thread. Dispose lets the queued work finish, then ends the thread.
    /// </summary>
    internal class DedicatedThreadQueue<TException> : QueueBase<TException>, IDisposable
        where TException : Exception, new()
    {
        private readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();
        private readonly Thread _thread;

        public DedicatedThreadQueue(string name)
        {
            _thread = new Thread(Run) { Name = name, IsBackground = true };
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();
        }

        public override bool IsInQueue => Thread.CurrentThread == _thread;

        protected override void Post(Action action)
        {
            _work.Add(action);
        }

        private void Run()
        {
            SynchronizationContext.SetSynchronizationContext(new QueueSynchronizationContext(this));
            foreach (var action in _work.GetConsumingEnumerable())
            {
                action();
            }
        }

        public void Dispose()
        {
            _work.CompleteAdding();
        }

        private class QueueSynchronizationContext : SynchronizationContext
        {
            private readonly DedicatedThreadQueue<TException> _queue;

            public QueueSynchronizationContext(DedicatedThreadQueue<TException> queue)
            {
                _queue = queue;
            }

            public override void Post(SendOrPostCallback callback, object state)
            {
                _queue.Post(() => callback(state));
            }
        }
    }
}
