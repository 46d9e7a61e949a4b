using System.Threading.Tasks;

namespace IXDEFEN.Jobs.Core
{
   public static class ITransportExtensions
   {
      /// <summary>
      ///    Sends on channel 0, the only channel receivers report.
      /// </summary>
      public static Task SendFrameAsync(this ITransport transport, Framework.Frame frame) => transport.SendFrameAsync(frame, 0);
   }
}
