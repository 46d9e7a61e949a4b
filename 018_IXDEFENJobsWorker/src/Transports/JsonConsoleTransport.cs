/*
 * Builds the job request payload from a JSON string rather than from field/value pairs. When Start
 * sends the request, the base class calls CreatePayload, which finds the message type named by
 * _payloadName and parses _jsonData against it; the base then packs the result into an Any and
 * raises it as a request frame.
 */
using System;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Microsoft.Extensions.DependencyInjection;
using IXDEFEN.Jobs.Core;


namespace IXDEFEN.Jobs.Worker.Transports
{
    /// <summary>
    /// Console Transport
    /// </summary>
    internal class JsonConsoleTransport : ConsoleTransportBase
    {
        /// <summary>
        /// Resolved only when the payload is created, so an unknown name fails at Start rather than
        /// at construction.
        /// </summary>
        private readonly string _payloadName;
        private readonly string _jsonData;


        /// <summary>
        /// Initializes a new instance of the console transport
        /// </summary>
        public JsonConsoleTransport( MessageDescriptorCollection messageDescriptors,
                                     string payloadName,
                                     string jsonData ) : base( messageDescriptors )
        {
            _payloadName = payloadName;
            _jsonData = jsonData;
        }


        /// <summary>
        /// Create the payload for the job request
        /// </summary>
        /// <returns>The job payload</returns>
        protected override IMessage CreatePayload()
        {
            if ( !this._messageDescriptors.TryGetByName( _payloadName, out MessageDescriptor? messageDescriptor ) )
            {
                throw new InvalidOperationException( $"Message descriptor for \"{_payloadName}\" not found." );
            }

            // Default settings do not ignore unknown fields, so JSON naming a field the message
            // lacks throws instead of being dropped.
            var parser = new JsonParser( JsonParser.Settings.Default );
            return parser.Parse( _jsonData, messageDescriptor );
        }
    }
}
