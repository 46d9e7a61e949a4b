using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using IXDEFEN.Storage;
using IXDEFEN.Storage.Core;
using IXDEFEN.Storage.Exceptions;
using Xunit;

namespace MacDrive.Tests.Storage
{
    public class StorageObjectCollectionTests : IDisposable
    {
        /// <summary>
        /// Equality and hash use Key only, so a new Item(1) matches the one already held.
        /// </summary>
        class Item : IStorageObject, IDisposable
        {
            public Item(int key) => Key = key;
            public int Key { get; }
            public bool IsDisposed { get; private set; }
            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
            public void Dispose() => IsDisposed = true;
            public override bool Equals(object obj) => obj is Item other && other.Key == Key;
            public override int GetHashCode() => Key;
        }

        class Items : StorageObjectCollection<Item>
        {
            public Items(StorageProvider provider) : base(provider) { }
        }

        readonly StorageProvider _provider = new StorageProvider();
        readonly List<int> _added = new List<int>();
        readonly List<Item> _removed = new List<Item>();
        readonly Items _items;

        public StorageObjectCollectionTests() => _items = new Items(_provider);

        public void Dispose() => ((IDisposable)_provider).Dispose();

        /// <summary>
        /// Merge must run on the provider's VDS queue. The callbacks record added keys and removed
        /// items, and the key orders the collection.
        /// </summary>
        Task Merge(params Item[] newItems) =>
            _provider.VdsQueue.InvokeAsync(() => _items.Merge(newItems, i => _added.Add(i.Key), _removed.Add, i => i.Key));

        [Fact]
        public async Task MergeKeepsPresentItemsDisposesDepartedAndInsertsNewOnesSortedOnce()
        {
            var one = new Item(1);
            var three = new Item(3);
            // Given out of order, the items are held sorted, and _added records them in input
            // order: 3, 1.
            await Merge(three, one);
            Assert.Equal(new[] { 1, 3 }, _items.Select(i => i.Key));

            var two = new Item(2);
            // Two given twice and an equal new Item(1): the held 1 stays, 2 is added once, and 3
            // is removed and disposed.
            await Merge(two, new Item(1), two);

            Assert.Same(one, _items.First());
            Assert.Equal(new[] { 1, 2 }, _items.Select(i => i.Key));
            Assert.Equal(new[] { 3, 1, 2 }, _added);
            Assert.Equal(new[] { three }, _removed);
            Assert.True(three.IsDisposed);
            Assert.False(one.IsDisposed);
        }

        [Fact]
        public async Task AFinalizedCollectionLeavesItsItemsToTheirOwners()
        {
            var one = new Item(1);
            WeakReference collection;
            // Disposing the provider ends its queue thread.
            using (var provider = new StorageProvider())
                collection = await provider.VdsQueue.InvokeAsync(() =>
                {
                    var items = new Items(provider);
                    items.Merge(new[] { one }, i => { }, i => { });
                    return new WeakReference(items);
                });
            // Once the provider's queue thread has ended, nothing holds the collection.
            for (var i = 0; collection.IsAlive && i < 100; i++)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }

            Assert.False(collection.IsAlive);
            // Finalizing the collection must not dispose the items it held.
            Assert.False(one.IsDisposed);
        }

        [Fact]
        public void MergeOffTheVdsQueueThrows()
        {
            Assert.Throws<NotVdsThreadException>(() => _items.Merge(new[] { new Item(1) }, i => { }, i => { }));
            // A rejected merge leaves the collection unchanged.
            Assert.Empty(_items);
        }
    }
}
