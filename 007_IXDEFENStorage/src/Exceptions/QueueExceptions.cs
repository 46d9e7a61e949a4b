using System;

namespace IXDEFEN.Storage.Exceptions
{
    /// <summary>
    /// Thrown when work meant for the thread that built the provider runs on another thread.
    /// </summary>
    public class NotOriginalThreadException : InvalidOperationException
    {
        public NotOriginalThreadException()
            : base("Not called on the original thread.")
        {
        }
    }

    /// <summary>
    /// Thrown when work meant for the disk service thread runs on another thread.
    /// </summary>
    public class NotVdsThreadException : InvalidOperationException
    {
        public NotVdsThreadException()
            : base("Not called on the VDS thread.")
        {
        }
    }
}
