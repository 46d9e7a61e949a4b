/*
 * Startable, disposable entry point that opens one job builder per payload.
 */
using System;
using Google.Protobuf;
using IXDEFEN.Core;

namespace IXDEFEN.Jobs.Client
{
   public interface IJobsClient : IStartable, IDisposable
   {
      IJobBuilder Job(IMessage payload);
   }
}
