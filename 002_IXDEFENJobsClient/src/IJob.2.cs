/*
 * Typed job handle whose Task property hides the untyped one and yields TResult.
 */
using System.Threading.Tasks;
using Google.Protobuf;

namespace IXDEFEN.Jobs.Client
{
   public interface IJob<TResult> : IJob where TResult : IMessage
   {
      #region properties

      new Task<TResult> Task { get; }

      #endregion
   }
}
