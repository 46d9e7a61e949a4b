/*
 * Public entry to the jobs system. It wraps a transport in a pipeline that shares one message
 * descriptor collection. Each payload is passed to that collection's EnsureRegistered before a
 * builder is returned. Start and Dispose go straight to the pipeline.
 */
using System;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using IXDEFEN.Core;
using IXDEFEN.Jobs.Core;

namespace IXDEFEN.Jobs.Client
{
   public class JobsClient :
         Disposable,
         IJobsClient
   {
      #region fields

      private readonly ClientPipeline _pipeline;
      private readonly MessageDescriptorCollection _messageDescriptors;

      #endregion

      #region constructors

      public JobsClient(
         ITransport transport,
         MessageDescriptorCollection messageDescriptors = null,
         TimeSpan? idleDelay = null,
         ILoggerFactory loggerFactory = null)
      {
         // A collection passed in is shared with the pipeline, not copied; null gives a new one.
         _messageDescriptors = messageDescriptors ?? new MessageDescriptorCollection();
         _pipeline = new ClientPipeline(transport, _messageDescriptors, idleDelay, loggerFactory);
      }

      #endregion

      #region Disposable implementation

      /// <summary>
      /// Disposes the pipeline whatever the disposing flag says.
      /// </summary>
      protected override void Dispose(bool disposing) => _pipeline.Dispose();

      #endregion

      #region jobs

      public void Start() => _pipeline.Start();

      public IJobBuilder Job(IMessage payload)
      {
         // Runs before the builder is created, so a payload the collection rejects yields no
         // builder.
         _messageDescriptors.EnsureRegistered(payload);
         return new JobBuilder(payload, _pipeline);
      }

      #endregion
   }
}
