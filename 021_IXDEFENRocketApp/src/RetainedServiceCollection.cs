/*
 * Queues services in the order they are added, and Bootstrapper starts them in that order.
 * Add<TService> resolves at once through Caliburn's static IoC, so it only works after the
 * container is configured. Dispose dequeues each service and disposes those that are IDisposable,
 * leaving the queue empty.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace IXDEFEN.RocketApp
{
    internal class RetainedServiceCollection : IXDEFEN.Core.Disposable, IRetainedServiceCollection, IEnumerable<object>
    {
        private readonly ConcurrentQueue<object> _retainedServices = new ConcurrentQueue<object>();

        public IRetainedServiceCollection Add(object service)
        {
            _retainedServices.Enqueue(service);
            return this;
        }

        public IRetainedServiceCollection Add<TService>()
        {
            _retainedServices.Enqueue(Caliburn.Micro.IoC.Get<TService>());
            return this;
        }

        public IEnumerator<object> GetEnumerator()
        {
            return _retainedServices.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected override void Dispose(bool disposing)
        {
            while (_retainedServices.TryDequeue(out object service))
                (service as IDisposable)?.Dispose();
        }
    }
}
