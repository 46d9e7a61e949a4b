using Google.Protobuf;
using Google.Protobuf.Reflection;
using Google.Protobuf.WellKnownTypes;
using IXDEFEN.Jobs.Core;
using IXDEFEN.Jobs.Framework;
using System;
using System.Diagnostics;
using System.Threading.Tasks;


namespace IXDEFEN.Jobs.Worker.Transports
{
    /// <summary>
    /// Impliments <see cref="ITransport"/> for our test console app
    /// </summary>
    internal abstract class ConsoleTransportBase : IXDEFEN.Core.Disposable, ITransport
    {
        /// <summary>
        /// Collection of message descriptors the worker needs in order to find all the possible messages
        /// contained in any <c>Any</c> types
        /// </summary>
        protected readonly MessageDescriptorCollection _messageDescriptors;

        /// <summary>
        /// Occurs when a frame is received from the client.
        /// </summary>
        /// <remarks>It's the transport's responsibility to call <see cref="IFrameProcessor.ProcessFrameAsync"/>
        /// after converting the incoming frame data to a frame object.</remarks>
        public event EventHandler<FrameEventArgs>? ReceivedFrame;


        /// <summary>
        /// Occurs when the transport has shutdown.
        /// </summary>
        public event EventHandler? Stopped;


        /// <summary>
        /// Creates the payload for sending in the job request
        /// </summary>
        /// <returns>The payload</returns>
        protected abstract IMessage CreatePayload();


        /// <summary>
        /// Initializes a new instance of the transport
        /// </summary>
        /// <param name="messageDescriptors">Collection of message descriptors required for dealing with the 
        /// message <c>Any</c> types</param>
        protected ConsoleTransportBase( MessageDescriptorCollection messageDescriptors)
        {
            _messageDescriptors = messageDescriptors;
        }


        /// <summary>
        /// Starts processing requests
        /// </summary>
        public void Start()
        {
            // The whole job request is raised synchronously on the caller's thread, so handlers of
            // ReceivedFrame run before Start returns.
            SendRequest();
        }


        /// <summary>
        /// Sends the job request to the worker
        /// </summary>
        private void SendRequest()
        {
            try
            {
                var payload = CreatePayload();

                // A fresh job ID per request; it is carried as the GUID's bytes rather than as
                // text.
                var uid = Guid.NewGuid();

                var requestMessage = new RequestMessage()
                {
                    JobID = uid.ToByteString(),
                    Payload = Any.Pack( payload )
                };

                var frame = new Frame() { Request = requestMessage };

                this.ReceivedFrame?.Invoke( this, new FrameEventArgs( frame, 0 ) );
            }
            catch ( Exception ex )
            {
                Trace.WriteLine( $"{this.GetType().Name}: Error processing received data: " + ex.Message );
                // The error is traced and rethrown so Start fails visibly instead of leaving the
                // worker waiting for a request.
                throw;
            }
        }


        /// <summary>
        /// Releases resources
        /// </summary>
        /// <param name="disposing">Specifies whether the object is being disposed explicitly</param>
        protected override void Dispose( bool disposing ) { }


        /// <summary>
        /// Sends the frame asynchronously
        /// </summary>
        /// <remarks>The client will call this method from it's send thread and will await it's return before 
        /// calling it a second time.  The transport will NOT be called from more than one thread concurrently,</remarks>
        /// <param name="frame">The data frame</param>
        public Task SendFrameAsync( Frame frame, int channel )
        {
            // Job start notices are accepted and print nothing.
            if ( frame.JobStarted is { } jobStarted )
            {
            }
            else if ( frame.Result is { } result )
            {
                Console.WriteLine( $"Result: {result.Outcome.OutcomeCase}." );
                switch ( result.Outcome.OutcomeCase )
                {
                    case Outcome.OutcomeOneofCase.Succeeded:
                        ShowPayload( result.Outcome.Succeeded.Payload );
                        break;
                    case Outcome.OutcomeOneofCase.Failed:
                        // The error code is printed in lowercase hex, e.g. 255 shows as 0xff.
                        Console.WriteLine( $"ErrorCode: 0x{result.Outcome.Failed.Error.Code:x}." );
                        Console.WriteLine( $"ErrorMessage: {result.Outcome.Failed.Error.Message}." );
                        break;
                }
                // Any result, including a canceled or empty outcome, ends the run, since this
                // transport carries exactly one job.
                this.Stopped?.Invoke( this, EventArgs.Empty );
            }
            else if ( frame.ContinuationRequest is { } continuationRequest )
            {
                // The console cannot answer questions, so every continuation request is answered
                // at once with a Canceled outcome for the same request ID.
                Console.WriteLine( "Continuation: Canceling" );

                var continuationResponse = new ContinuationResponseMessage()
                {
                    RequestID = continuationRequest.RequestID,
                    Outcome = new Outcome() { Canceled = new Outcome.Types.Canceled() }
                };

                var responseFrame = new Frame() { ContinuationResponse = continuationResponse };
                // The reply is fed straight back as an incoming frame from inside the send call.
                this.ReceivedFrame?.Invoke( this, new FrameEventArgs( responseFrame, 0 ) );
            }
            else if ( frame.Status is { } statusUpdate )
            {
                Console.WriteLine( "Status Update" );
                ShowPayload( statusUpdate.Payload );
            }
            else if ( frame.Progress is { } progress )
            {
                if ( progress.EstimatedTimeRemaining != null )
                {
                    // NormalizedPercent is a 0 to 1 fraction; the p format shows 0.25 as 25%.
                    Console.WriteLine( $"Progress: {progress.NormalizedPercent:p} ({progress.EstimatedTimeRemaining.ToTimeSpan()} remaining)" );
                }
                else
                {
                    Console.WriteLine( $"Progress: {progress.NormalizedPercent:p}" );
                }
            }
            else
            {
                // Unrecognised message types throw so new protocol messages are not silently
                // dropped.
                throw new InvalidOperationException( "Unknown message type: " + frame.MessageCase );
            }

            return Task.CompletedTask;
        }


        private void ShowPayload( Any payloadAny )
        {
            // A null Any means the result or update carried no payload, so nothing is printed.
            if ( payloadAny == null )
            {
                return;
            }
            // The type registry is needed because the payload type is only known at runtime from
            // its type URL.
            var payload = payloadAny.Unpack( _messageDescriptors.TypeRegistry );
            foreach ( var descriptor in payload.Descriptor.Fields.InDeclarationOrder() )
            {
                Console.WriteLine( $"  {descriptor.Name}: {descriptor.Accessor.GetValue( payload )}" );
            }
        }
    }
}
