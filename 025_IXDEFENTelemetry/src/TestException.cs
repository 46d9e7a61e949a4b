/*
 * Defines an exception type with only a parameterless constructor.
 */
using System;

namespace IXDEFEN.Telemetry
{
    public class TestException : Exception
    {
        public TestException()
        {
        }
    }
}
