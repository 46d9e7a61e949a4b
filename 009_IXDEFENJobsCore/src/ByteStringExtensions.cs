using System;
using Google.Protobuf;

namespace IXDEFEN.Jobs.Core
{
   /// <summary>
   ///    Job and request IDs travel as the 16 bytes of the Guid.
   /// </summary>
   public static class ByteStringExtensions
   {
      public static ByteString ToByteString(this Guid guid) => ByteString.CopyFrom(guid.ToByteArray());

      public static Guid ToGuid(this ByteString byteString) => new Guid(byteString.ToByteArray());
   }
}
