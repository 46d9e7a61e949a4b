using System;
using System.Windows.Threading;

namespace IXDEFEN.Storage.Queues
{
    /// <summary>
    /// Runs work on the thread of a dispatcher, in the order it was posted.
    /// </summary>
    internal class DispatcherQueue<TException> : QueueBase<TException>
        where TException : Exception, new()
    {
        private readonly Dispatcher _dispatcher;

        public DispatcherQueue(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public override bool IsInQueue => _dispatcher.CheckAccess();

        protected override void Post(Action action)
        {
            _dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }
    }
}
