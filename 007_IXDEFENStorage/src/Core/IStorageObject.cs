using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace IXDEFEN.Storage.Core
{
    public interface IStorageObject : INotifyPropertyChanged
    {
    }

    /// <summary>
    /// Implementations report added and removed members through CollectionChanged and are disposed
    /// by their owner.
    /// </summary>
    public interface IStorageObjectCollection<TStorageObject> : IEnumerable<TStorageObject>, INotifyCollectionChanged, IDisposable
        where TStorageObject : IStorageObject
    {
    }
}
