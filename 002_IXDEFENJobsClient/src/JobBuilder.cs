/*
 * Collects callbacks for a single job, then launches it. Every On… setter writes its delegate into
 * one shared JobCallbacks object and refuses a second assignment to the same slot or any
 * assignment after start. Start or Start<TResult> sets the started flag, builds a Job or
 * Job<TResult> over the payload, the pipeline and that same callbacks object, calls Submit and
 * returns the job, so each builder launches at most one job.
 */
using System;
using System.Threading.Tasks;
using Google.Protobuf;

namespace IXDEFEN.Jobs.Client
{
   internal class JobBuilder : IJobBuilder
   {
      #region fields

      private readonly IMessage _payload;
      private readonly ClientPipeline _pipeline;
      /// <summary>
      /// Handed by reference to the Job at start, so the Job sees exactly what the setters stored
      /// and no copy is made.
      /// </summary>
      private readonly JobCallbacks _callbacks;
      /// <summary>
      /// Set by either Start overload; once true, every setter and both Start methods throw
      /// InvalidOperationException.
      /// </summary>
      private bool _started;

      #endregion

      #region constructors

      internal JobBuilder(IMessage payload, ClientPipeline pipeline)
      {
         _pipeline = pipeline;
         _payload = payload;
         _callbacks = new JobCallbacks();
      }

      #endregion

      #region properties

      public IMessage Payload => _payload;

      #endregion

      /// <summary>
      /// Forwards a concrete payload type to the pipeline; it does not touch this builder's payload
      /// or callbacks.
      /// </summary>
      internal void EnsureRegistered<TPayload>() where TPayload : IMessage, new()
      {
         _pipeline.EnsureRegistered<TPayload>();
      }

      #region builder

      /// <summary>
      /// Every setter keeps the same order: throw if started, throw if the slot already holds a
      /// delegate, else store and return this. Passing null leaves the slot null, so a later call
      /// for the same slot still succeeds.
      /// </summary>
      public IJobBuilder OnSucceeded(Action<IMessage> callback)
      {
         if (_started)
            throw new InvalidOperationException("Cannot set OnSucceeded callback after the job has started.");
         if (_callbacks.OnSucceeded != null)
            throw new InvalidOperationException("OnSucceeded callback is already set.");
         _callbacks.OnSucceeded = callback;
         return this;
      }

      public IJobBuilder OnFailed(Action<Exception> callback)
      {
         if (_started)
            throw new InvalidOperationException("Cannot set OnFailed callback after the job has started.");
         if (_callbacks.OnFailed != null)
            throw new InvalidOperationException("OnFailed callback is already set.");
         _callbacks.OnFailed = callback;
         return this;
      }

      /// <summary>
      /// Parameterless, like OnQueued, OnStarted and OnCanceled; a second chained OnCompleted
      /// throws instead of replacing the first.
      /// </summary>
      public IJobBuilder OnCompleted(Action callback)
      {
         if (_started)
            throw new InvalidOperationException("Cannot set OnCompleted callback after the job has started.");
         if (_callbacks.OnCompleted != null)
            throw new InvalidOperationException("OnCompleted callback is already set.");
         _callbacks.OnCompleted = callback;
         return this;
      }

      public IJobBuilder OnCanceled(Action callback)
      {
         if (_started)
            throw new InvalidOperationException("Cannot set OnCanceled callback after the job has started.");
         if (_callbacks.OnCanceled != null)
            throw new InvalidOperationException("OnCanceled callback is already set.");
         _callbacks.OnCanceled = callback;
         return this;
      }

      /// <summary>
      /// The only asynchronous callback: it maps a message to a Task yielding another message.
      /// </summary>
      public IJobBuilder OnContinuationRequested(
            Func<IMessage, Task<IMessage>> callback)
      {
         if (_started)
            throw new InvalidOperationException("Cannot set OnContinuationRequested callback after the job has started.");
         if (_callbacks.OnContinuationRequested != null)
            throw new InvalidOperationException("OnContinuationRequested callback is already set.");
         _callbacks.OnContinuationRequested = callback;
         return this;
      }

      public IJobBuilder OnStarted(Action callback)
      {
         if (_started)
            throw new InvalidOperationException("Cannot set OnStarted callback after the job has started.");
         if (_callbacks.OnStarted != null)
            throw new InvalidOperationException("OnStarted callback is already set.");
         _callbacks.OnStarted = callback;
         return this;
      }

      public IJobBuilder OnQueued(Action callback)
      {
         if (_started)
            throw new InvalidOperationException("Cannot set OnQueued callback after the job has started.");
         if (_callbacks.OnQueued != null)
            throw new InvalidOperationException("OnQueued callback is already set.");
         _callbacks.OnQueued = callback;
         return this;
      }

      public IJobBuilder OnProgress(Action<IProgress, IMessage> callback)
      {
         if (_started)
            throw new InvalidOperationException("Cannot set OnProgress callback after the job has started.");
         if (_callbacks.OnProgress != null)
            throw new InvalidOperationException("OnProgress callback is already set.");
         _callbacks.OnProgress = callback;
         return this;
      }

      public IJobBuilder OnStatus(Action<IMessage> callback)
      {
         if (_started)
            throw new InvalidOperationException("Cannot set OnStatus callback after the job has started.");
         if (_callbacks.OnStatus != null)
            throw new InvalidOperationException("OnStatus callback is already set.");
         _callbacks.OnStatus = callback;
         return this;
      }

      /// <summary>
      /// _started is set before the Job is built, so if the constructor or Submit throws, the flag
      /// stays true and a retry on this builder throws; ask the client for a new builder.
      /// </summary>
      public IJob Start()
      {
         if (_started)
            throw new InvalidOperationException("Job has already been started.");
         _started = true;
         var job = new Job(_payload, _pipeline, _callbacks);
         job.Submit();
         return job;
      }

      /// <summary>
      /// Same steps as Start but builds Job&lt;TResult&gt;; the class constraint here is stricter
      /// than the IMessage-only constraint on IJob&lt;TResult&gt;.
      /// </summary>
      public IJob<TResult> Start<TResult>() where TResult : class, IMessage
      {
         if (_started)
            throw new InvalidOperationException("Job has already been started.");
         _started = true;
         var job = new Job<TResult>(_payload, _pipeline, _callbacks);
         job.Submit();
         return job;
      }

      #endregion
   }

   /// <summary>
   /// Plain holder of nine delegate slots, one per builder setter; a slot never set stays null.
   /// </summary>
   internal class JobCallbacks
   {
      #region properties

      public Action OnQueued { get; set; }
      public Action OnStarted { get; set; }
      public Func<IMessage, Task<IMessage>> OnContinuationRequested { get; set; }
      public Action<IProgress, IMessage> OnProgress { get; set; }
      public Action<IMessage> OnStatus { get; set; }
      public Action OnCanceled { get; set; }
      public Action<Exception> OnFailed { get; set; }
      public Action<IMessage> OnSucceeded { get; set; }
      public Action OnCompleted { get; set; }

      #endregion
   }
}
