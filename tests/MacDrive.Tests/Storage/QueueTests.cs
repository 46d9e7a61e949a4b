using System;
using System.Threading;
using System.Threading.Tasks;
using IXDEFEN.Storage.Exceptions;
using IXDEFEN.Storage.Queues;
using Xunit;

namespace MacDrive.Tests.Storage
{
    public class DedicatedThreadQueueTests : IDisposable
    {
        /// <summary>
        /// Being off this queue's thread is reported with the exception type given as its type
        /// argument.
        /// </summary>
        readonly DedicatedThreadQueue<NotVdsThreadException> _queue = new DedicatedThreadQueue<NotVdsThreadException>("test.vdsQueue");

        public void Dispose() => _queue.Dispose();

        [Fact]
        public async Task WorkRunsOnTheQueueThreadAndVerifyThrowsOffIt()
        {
            Assert.False(_queue.IsInQueue);
            Assert.Throws<NotVdsThreadException>(() => _queue.VerifyIsInQueue());

            var name = await _queue.InvokeAsync(() =>
            {
                _queue.VerifyIsInQueue();
                // The queue thread carries the name given to the constructor.
                return Thread.CurrentThread.Name;
            });
            Assert.Equal("test.vdsQueue", name);
        }

        [Fact]
        public async Task InnerTaskIsAwaitedAndItsContinuationComesBackToTheQueue()
        {
            var inner = new TaskCompletionSource<int>();
            // The delegate's own task is awaited, so outer is a Task<int>, not a task of a task.
            var outer = _queue.InvokeAsync(async () =>
            {
                var value = await inner.Task;
                _queue.VerifyIsInQueue();
                return value + 1;
            });

            // An item queued after outer still runs while outer awaits, so the queue is not
            // blocked.
            await _queue.InvokeAsync(() => { });
            Assert.False(outer.IsCompleted);

            // Completed from a pool thread, so VerifyIsInQueue passes only if the continuation is
            // posted back to the queue thread.
            Task.Run(() => inner.SetResult(41)).Wait();
            Assert.Equal(42, await outer);
        }

        [Fact]
        public async Task FailuresFaultTheReturnedTaskAndTheQueueGoesOn()
        {
            // A synchronous throw and a faulted returned task both surface as the original
            // exception type.
            await Assert.ThrowsAsync<InvalidOperationException>(() => _queue.InvokeAsync(() => throw new InvalidOperationException()));
            await Assert.ThrowsAsync<TimeoutException>(() => _queue.InvokeAsync(() => Task.FromException(new TimeoutException())));
            Assert.Equal(1, await _queue.InvokeAsync(() => 1));
        }
    }
}
