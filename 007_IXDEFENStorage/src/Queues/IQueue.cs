using System;
using System.Threading.Tasks;

namespace IXDEFEN.Storage.Queues
{
    /// <summary>
    /// A thread that runs posted work in order. The overloads taking a task-returning function
    /// complete when that inner task completes.
    /// </summary>
    internal interface IQueue
    {
        bool IsInQueue { get; }

        void VerifyIsInQueue();

        Task InvokeAsync(Action action);

        Task<T> InvokeAsync<T>(Func<T> func);

        Task InvokeAsync(Func<Task> func);

        Task<T> InvokeAsync<T>(Func<Task<T>> func);
    }
}
