using System;
using IXDEFEN.Jobs.Framework;

namespace IXDEFEN.Jobs.Core
{
   public static class ExceptionExtensions
   {
      public static Error ToError(this Exception exception) => new Error
      {
         Code = exception.HResult,
         Message = exception.Message ?? string.Empty,
         Type = exception.GetType().FullName,
      };
   }

   /// <summary>
   ///    A job, or a continuation, that failed on the other side; Error is what that side sent.
   /// </summary>
   public class JobException : Exception
   {
      public JobException(Error error) : base(error.Message)
      {
         Error = error;
         HResult = error.Code;
      }

      public Error Error { get; }
   }

   public class HandlerNotFoundException : Exception
   {
      public HandlerNotFoundException(string message) : base(message) { }
   }

   public class TransportTerminatedException : Exception
   {
      public TransportTerminatedException() : base("The transport stopped before the job completed.") { }
   }
}
