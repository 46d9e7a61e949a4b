using IXDEFEN.Jobs.Core.Transports;
using System;
using System.IO;
using System.Threading;


namespace IXDEFEN.Jobs.Worker.Transports
{
    /// <summary>
    /// Stdio transport for testing
    /// </summary>
    internal class StdioTransport : StreamTransportBase
    {
        private Stream? _readingStream;
        private Stream? _writingStream;


        /// <summary>
        /// Initializes a new instance of the StdioTransport
        /// </summary>
        public StdioTransport()
        {
        }


        public override void Start() => StartReadLoop();


        /// <summary>
        /// The stream we use to get incoming messages, in this case, stdin
        /// </summary>
        protected override Stream ReadingStream => LazyInitializer.EnsureInitialized( ref _readingStream, () => Console.OpenStandardInput() );


        /// <summary>
        /// The stream we use to send outgoing messages, in this case, stdout
        /// </summary>
        protected override Stream WritingStream => LazyInitializer.EnsureInitialized( ref _writingStream, () => Console.OpenStandardOutput() );
    }
}
