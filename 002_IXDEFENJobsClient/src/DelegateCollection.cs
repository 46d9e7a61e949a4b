/*
 * Holds delegates of one type in a list, locking it so concurrent adds and reads stay consistent.
 */
using System;
using System.Collections.Generic;

namespace IXDEFEN.Jobs.Client
{
    internal class DelegateCollection<TDelegate> where TDelegate : Delegate
    {
        private readonly List<TDelegate> _delegates = new List<TDelegate>();

        public void Add(TDelegate del)
        {
            lock (_delegates)
            {
                _delegates.Add(del);
            }
        }

        public TDelegate[] GetAll(params object[] args)
        {
            lock (_delegates)
            {
                // Returning a copy lets callers invoke the delegates outside the lock.
                return _delegates.ToArray();
            }
        }
    }
}
