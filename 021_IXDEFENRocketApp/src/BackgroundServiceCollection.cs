/*
 * Queues background service objects in a thread-safe FIFO queue, added by chained Add calls either
 * as a given instance or resolved from the Caliburn.Micro IoC container, and enumerated in the
 * order added. Disposing drains the queue and disposes each item that implements IDisposable.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Caliburn.Micro;
using IXDEFEN.Core;

namespace IXDEFEN.RocketApp
{
    internal class BackgroundServiceCollection
        : Disposable, IBackgroundServiceCollection, IEnumerable<object>
    {
        /// <summary>
        /// Disposal empties this queue, so afterwards the collection enumerates nothing.
        /// </summary>
        private readonly ConcurrentQueue<object> _backgroundServices = new ConcurrentQueue<object>();

        public IBackgroundServiceCollection Add(object backgroundService)
        {
            _backgroundServices.Enqueue(backgroundService);
            return this;
        }

        public IBackgroundServiceCollection Add<TService>()
        {
            // The service is resolved when Add runs, so it must already be registered.
            _backgroundServices.Enqueue(IoC.Get<TService>());
            return this;
        }

        public IEnumerator<object> GetEnumerator()
        {
            return _backgroundServices.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected override void Dispose(bool disposing)
        {
            while (_backgroundServices.TryDequeue(out object item))
            {
                (item as IDisposable)?.Dispose();
            }
        }
    }
}
