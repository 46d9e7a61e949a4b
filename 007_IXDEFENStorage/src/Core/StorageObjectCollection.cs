/*
 * Keeps two copies of the same items. InternalList is changed only on the VDS queue, which Merge,
 * Add and Remove verify. An ObservableCollection is what callers enumerate and subscribe to, and
 * every access to it locks on it. Each change updates InternalList first, then the public
 * collection under the lock, then the caller's callback. Removed items are disposed when they
 * implement IDisposable. Enumeration hands out a copy, so readers on other threads never see a
 * half-applied change.
 */
using IXDEFEN.Storage.Extensions;
using IXDEFEN.Storage.Queues;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace IXDEFEN.Storage.Core
{
    internal class StorageObjectCollection<TStorageObject> : IStorageObjectCollection<TStorageObject>
        where TStorageObject : IStorageObject
    {
        public event NotifyCollectionChangedEventHandler? CollectionChanged
        {
            // Subscribing takes the same lock as every change to the public collection, so
            // handlers are not added or removed while a change is being applied.
            add { lock (_publicCollection) { _publicCollection.CollectionChanged += value; } }
            remove { lock (_publicCollection) { _publicCollection.CollectionChanged -= value; } }
        }

        internal List<TStorageObject> InternalList { get; } = new List<TStorageObject>();
        private ObservableCollection<TStorageObject> _publicCollection = new ObservableCollection<TStorageObject>();

        protected StorageObjectCollection(StorageProvider storageProvider)
        {
            StorageProvider = storageProvider;
        }

        public StorageProvider StorageProvider { get; }

        ~StorageObjectCollection()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Items are taken from the end and disposed one at a time, on the Dispose path only; the
            // finalizer thread leaves the list and its items alone.
            while (disposing && InternalList.Any())
            {
                var item = InternalList[InternalList.Count - 1];
                InternalList.Remove(item);
                (item as IDisposable)?.Dispose();
            }
        }

        internal void Merge(IEnumerable<TStorageObject> newItems, Action<TStorageObject> onAdded, Action<TStorageObject> onRemoved)
        {
            // Passes a null key selector, so new items are appended in arrival order instead of
            // being inserted sorted.
            Merge<int>(newItems, onAdded, onRemoved, default!);
        }

        internal void Merge<TKey>(IEnumerable<TStorageObject> newItems, Action<TStorageObject> onAdded, Action<TStorageObject> onRemoved, Func<TStorageObject, TKey> sortingKeySelector)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            // Uses Except with default equality and calls ToList first, because InternalList is
            // modified inside the loop. Example: with {A, B, C} held and {B, C, D} given, A is
            // removed and disposed, then D is added.
            foreach (var itemToRemove in InternalList.Except(newItems).ToList())
            {
                InternalList.Remove(itemToRemove);

                (itemToRemove as IDisposable)?.Dispose();
                lock (_publicCollection) _publicCollection.Remove(itemToRemove);

                onRemoved(itemToRemove);
            }

            // Runs after the removals, against the trimmed list. Except returns distinct items, so
            // a duplicate in newItems is added only once.
            foreach (var itemToAdd in newItems.Except(InternalList).ToList())
            {
                // Both lists are inserted sorted by the same key, which keeps their order
                // identical.
                if (sortingKeySelector != null!)
                    InternalList.InsertSortedBy(itemToAdd, sortingKeySelector);
                else InternalList.Add(itemToAdd);

                lock (_publicCollection)
                {
                    if (sortingKeySelector != null!)
                        _publicCollection.InsertSortedBy(itemToAdd, sortingKeySelector);
                    else _publicCollection.Add(itemToAdd);
                }

                onAdded(itemToAdd);
            }
        }

        public IEnumerator<TStorageObject> GetEnumerator()
        {
            // Copies the public collection under the lock and returns an enumerator over that
            // snapshot. Later changes cannot invalidate an enumeration already in progress.
            lock (_publicCollection) return new List<TStorageObject>(_publicCollection).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected void Add(TStorageObject item, Action<TStorageObject> onAdded)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();
            // An item already present is ignored, and onAdded is not called for it.
            if (InternalList.Contains(item))
                return;

            InternalList.Add(item);
            lock (_publicCollection) _publicCollection.Add(item);
            onAdded(item);
        }

        protected void Remove(TStorageObject item, Action<TStorageObject> onRemoved)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();
            // An absent item is a no-op. A present one is disposed and then onRemoved is called,
            // as in Merge.
            if (!InternalList.Contains(item))
                return;

            InternalList.Remove(item);
            (item as IDisposable)?.Dispose();
            lock (_publicCollection) _publicCollection.Remove(item);
            onRemoved(item);
        }
    }
}
