/*
 * Reduces an AggregateException that holds exactly one inner exception to that exception;
 * otherwise it returns the aggregate unchanged.
 */
using System;

namespace IXDEFEN
{
    public static class ExceptionExtensions
    {
        public static Exception Unwrap(this AggregateException exception)
        {
            // With zero or several inner exceptions, the aggregate is kept so that no error is
            // dropped.
            if (exception.InnerExceptions.Count != 1)
            {
                return exception;
            }
            return exception.InnerException;
        }
    }
}
