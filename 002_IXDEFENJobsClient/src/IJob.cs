/*
 * Handle to a started job: an awaitable Task, a cancel request and a flag showing it.
 */
using System.Threading.Tasks;

namespace IXDEFEN.Jobs.Client
{
   public interface IJob
   {
      #region properties

      Task Task { get; }

      #endregion

      #region API

      void Cancel();
      bool IsCancellationRequested { get; }

      #endregion
   }
}
