using System;

namespace IXDEFEN.Jobs.Core
{
   /// <summary>
   /// Carries a received frame together with the channel it arrived on.
   /// </summary>
   public class FrameEventArgs : EventArgs
   {
      public FrameEventArgs(Framework.Frame frame, int channel)
      {
         Frame = frame;
         Channel = channel;
      }

      public Framework.Frame Frame { get; }
      public int Channel { get; }
   }
}
