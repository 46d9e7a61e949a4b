/*
 * Fluent setup for one job around a protobuf payload. Each On… method registers a lifecycle or
 * message callback and returns the builder for chaining. Start, or its typed form, launches the
 * job and returns its handle.
 */
using System;
using System.Threading.Tasks;
using Google.Protobuf;

namespace IXDEFEN.Jobs.Client
{
   public interface IJobBuilder
   {
      #region properties

      public IMessage Payload { get; }

      #endregion

      #region configuration

      IJobBuilder OnContinuationRequested(
            Func<IMessage, Task<IMessage>> callback);

      IJobBuilder OnStatus(Action<IMessage> callback);

      IJobBuilder OnProgress(Action<IProgress, IMessage> callback);

      IJobBuilder OnQueued(Action callback);

      IJobBuilder OnStarted(Action callback);

      IJobBuilder OnCanceled(Action callback);

      IJobBuilder OnFailed(Action<Exception> callback);

      IJobBuilder OnSucceeded(Action<IMessage> callback);

      IJobBuilder OnCompleted(Action callback);

      IJob Start();

      IJob<TResult> Start<TResult>() where TResult : class, IMessage;

      #endregion
   }
}
