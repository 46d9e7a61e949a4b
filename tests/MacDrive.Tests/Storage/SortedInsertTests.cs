using System.Collections.Generic;
using IXDEFEN.Storage.Extensions;
using Xunit;

namespace MacDrive.Tests.Storage
{
    public class SortedInsertTests
    {
        [Fact]
        public void InsertsAfterOrBeforeEqualKeys()
        {
            var list = new List<int> { 1, 2, 2, 3 };
            // By default the new item goes after equal keys: in { 1, 2, 2, 3 } a 2 lands at index
            // 3. The index is returned.
            Assert.Equal(3, list.InsertSortedBy(2, k => k));
            Assert.Equal(1, list.InsertSortedBy(2, k => k, insertAfterEquals: false));
            Assert.Equal(0, list.InsertSortedBy(0, k => k));
            Assert.Equal(7, list.InsertSortedBy(9, k => k));
            Assert.Equal(new[] { 0, 1, 2, 2, 2, 2, 3, 9 }, list);
        }
    }
}
