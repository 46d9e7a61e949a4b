using System;
using System.Threading.Tasks;
using IXDEFEN.Core;

namespace IXDEFEN.Jobs.Core
{
   /// <summary>
   ///    Async abstraction over a framed Protobuf message transport.
   /// </summary>
   public interface ITransport : IDisposable, IStartable
   {
      event EventHandler<FrameEventArgs> ReceivedFrame;

      /// <summary>
      ///    Raised when the transport's read loop exits.
      /// </summary>
      event EventHandler Stopped;

      /// <summary>
      ///    Sends a frame on the specified logical channel.
      /// </summary>
      Task SendFrameAsync(Framework.Frame frame, int channel);
   }

   /// <summary>
   ///    Optional capability for transports that are notified when they enter
   ///    or leave the idle state.
   /// </summary>
   public interface ITransportIdle
   {
      void OnEnterIdle();
      void OnExitIdle();
   }
}
