/*
 * Exception used when a request's Any payload type is absent from the registry.
 */
using System;

namespace IXDEFEN.Jobs.Worker
{
    [Serializable()]
    internal class PayloadTypeNotFoundException : Exception
    {
        public PayloadTypeNotFoundException(string message) : base(message)
        {
            
        }
    }
}
