#region Using Directives

using System;
using System.Threading;
using System.Windows.Threading;
using IXDEFEN.Core;

#endregion

namespace IXDEFEN.Storage
{
    internal class SerialQueue : Disposable
    {
        #region Fields

        private readonly string _name;

        private Dispatcher _threadDispatcher;

        #endregion

        #region Constructors

        public SerialQueue(string name)
        {
            _name = name;
        }

        #endregion

        #region Properties

        private Dispatcher ThreadDispatcher
        {
            get
            {
                return LazyInitializer.EnsureInitialized(ref _threadDispatcher, () => CreateDispatcher());
            }
        }

        #endregion

        #region Methods

        private Dispatcher CreateDispatcher()
        {
            Dispatcher dispatcher = null;

            using (var threadStartedEvent = new ManualResetEventSlim(false))
            {
                var work = new Thread(() =>
                {
                    dispatcher = Dispatcher.CurrentDispatcher;

                    // Signal back to the caller telling them that the dispatcher is ready
                    threadStartedEvent.Set();

                    // Start pumping messages
                    Dispatcher.Run();
                })
                {
                    Name = _name,
                };

                work.Start();

                // Wait for the thread to setup the dispatcher instance
                threadStartedEvent.Wait();
            }

            return dispatcher;
        }

        protected override void Dispose(bool disposing)
        {
            if (_threadDispatcher != null)
            {
                _threadDispatcher.InvokeShutdown();
                _threadDispatcher.Thread.Join();

                _threadDispatcher = null;
            }
        }

        public bool IsInQueue
        {
            get { return (Thread.CurrentThread == ThreadDispatcher.Thread); }
        }

        public void InvokeAsync(Action callback)
        {
            ThreadDispatcher.InvokeAsync(callback);
        }

        public void Invoke(Action callback)
        {
            if (IsInQueue)
            {
                callback();
            }
            else
            {
                ThreadDispatcher.Invoke(callback);
            }
        }

        public TResult Invoke<TResult>(Func<TResult> callback)
        {
            if (IsInQueue)
            {
                return callback();
            }
            else
            {
                return ThreadDispatcher.Invoke(callback);
            }
        }

        internal void AssertIsInQueue()
        {
#if DEBUG
            if (!IsInQueue)
                throw new Exception();
#endif
        }

        #endregion
    }

    internal static class ThreadAccess
    {
        #region Methods

        public static void AssertIsBackgroundThread()
        {
#if DEBUG
            int threadID = Thread.CurrentThread.ManagedThreadId;
            if (threadID != Application.BackgroundThreadID)
                throw new Exception();
#endif
        }

        #endregion
    }
}
