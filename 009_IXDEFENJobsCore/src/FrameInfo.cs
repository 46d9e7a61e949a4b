namespace IXDEFEN.Jobs.Core
{
   public static class FrameInfo
   {
      /// <summary>
      ///    1 MiB cap on a single frame's Protobuf-encoded length.
      /// </summary>
      public const int MaximumFrameSize = 1_048_576;
      public const int ProtocolVersion = 1;
   }
}
