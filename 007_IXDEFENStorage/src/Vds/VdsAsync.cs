using IXDEFEN.Storage.Queues;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace IXDEFEN.Storage.Vds
{
    /// <summary>
    /// A long-running service operation (format, clean, create partition) as a task. The wait
    /// runs on the VDS queue, where the operation's object lives.
    /// </summary>
    internal class VdsAsync
    {
        private readonly IQueue _queue;
        private readonly IVdsAsync _async;

        private VdsAsync(IQueue queue, IVdsAsync async)
        {
            _queue = queue;
            _async = async;
        }

        public static VdsAsync Wrap(IQueue queue, IVdsAsync async)
        {
            return new VdsAsync(queue, async);
        }

        /// <summary>
        /// Completes with the operation's output, or faults with the operation's error.
        /// </summary>
        public Task<VDS_ASYNC_OUTPUT> AsTask()
        {
            return _queue.InvokeAsync(() =>
            {
                try
                {
                    _async.Wait(out int result, out VDS_ASYNC_OUTPUT output);
                    Marshal.ThrowExceptionForHR(result);
                    return output;
                }
                finally
                {
                    Marshal.ReleaseComObject(_async);
                }
            });
        }
    }
}
