using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Microsoft.Extensions.DependencyInjection;
using IXDEFEN.Jobs.Core;
using IXDEFEN.Jobs.Core.Transports;
using System;


namespace IXDEFEN.Jobs.Worker.Transports
{
    /// <summary>
    /// Console Transport
    /// </summary>
    internal class ConsoleTransport : ConsoleTransportBase
    {
        private readonly string _payloadName;
        private readonly Dictionary<string, string> _payloadParameters;
        private readonly IServiceCollection _serviceCollection;


        /// <summary>
        /// Initializes a new instance of the console transport
        /// </summary>
        /// <param name="serviceCollection">The service collection</param>
        /// <param name="messageDescriptors">Collection of message descriptors required for dealing with the 
        /// message <c>Any</c> types</param>
        /// <param name="payloadName">The name of the payload</param>
        /// <param name="payloadParameters">Parameters used to construct the payload</param>
        public ConsoleTransport( IServiceCollection serviceCollection,
            MessageDescriptorCollection messageDescriptors,
            string payloadName,
            Dictionary<string, string> payloadParameters ) : base( messageDescriptors )
        {
            _payloadName = payloadName;
            _payloadParameters = payloadParameters;
            _serviceCollection = serviceCollection;
        }


        /// <summary>
        /// Create the payload for the job request
        /// </summary>
        /// <returns>The job payload</returns>
        protected override IMessage CreatePayload()
        {
            // Fails before any field is set when the name is not in the collection, so a misspelt
            // payload name never yields a half-built request.
            if ( !this._messageDescriptors.TryGetByName( _payloadName, out MessageDescriptor? messageDescriptor ) )
            {
                throw new InvalidOperationException( $"Message descriptor for \"{_payloadName}\" not found." );
            }

            // Parsing an empty buffer gives a new message of the descriptor's type with every
            // field at its default, without needing the generated class.
            IMessage payload = messageDescriptor.Parser.ParseFrom( Array.Empty<byte>() );

            // Parameters are applied in dictionary order; a field not named here keeps its default
            // value.
            foreach ( var kvp in _payloadParameters )
            {
                SetFieldValueFromString( payload, kvp.Key, kvp.Value );
            }

            return payload;
        }


        /// <summary>
        /// Sets a field on a protobuf message from a string. Only works for simple types!
        /// </summary>
        /// <param name="message">The message instance</param>
        /// <param name="fieldName">The name of the field</param>
        /// <param name="stringValue">The string value to parse</param>
        public static void SetFieldValueFromString( IMessage message, string fieldName, string stringValue )
        {
            // Field names match case-insensitively, so "jobName" and "JOBNAME" reach the same
            // field; the first match in declaration order wins.
            var field = message.Descriptor.Fields.InDeclarationOrder()
                .Where( f => f.Name.Equals( fieldName, StringComparison.InvariantCultureIgnoreCase ) )
                .FirstOrDefault();

            if ( field == null )
            {
                throw new ArgumentException( $"Field '{fieldName}' not found in message type '{message.Descriptor.Name}'." );
            }

            var accessor = field.Accessor;

            // Convert the string to the target field type
            object? parsedValue;
            switch ( field.FieldType )
            {
                case FieldType.String:
                    parsedValue = stringValue;
                    break;
                case FieldType.Int32:
                    // Numeric and bool parsing use the current culture and throw FormatException
                    // or OverflowException on bad input, which aborts the whole payload.
                    parsedValue = int.Parse( stringValue );
                    break;
                case FieldType.Int64:
                    parsedValue = long.Parse( stringValue );
                    break;
                case FieldType.Float:
                    parsedValue = float.Parse( stringValue );
                    break;
                case FieldType.Double:
                    parsedValue = double.Parse( stringValue );
                    break;
                case FieldType.Bool:
                    parsedValue = bool.Parse( stringValue );
                    break;
                // A symbolic name is tried first, then a raw number, so both "Active" and "2" are
                // accepted for an enum field.
                case FieldType.Enum:
                    // For enums, parse the string into the enum number
                    parsedValue = field.EnumType.FindValueByName( stringValue )?.Number
                        ?? int.Parse( stringValue );
                    break;
                case FieldType.Bytes:
                    // Bytes are given as Base64, e.g. "AQI=" becomes the two bytes 0x01 0x02.
                    parsedValue = ByteString.CopyFrom( Convert.FromBase64String( stringValue ) );
                    break;
                // Repeated, map, message and unsigned or fixed-width fields have no case here and
                // are rejected.
                default:
                    throw new NotSupportedException( $"Setting field type '{field.FieldType}' from string is not supported." );
            }

            // Set the parsed value through the accessor
            accessor.SetValue( message, parsedValue );
        }
    }
}
