using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.Storage.Com
{
    /// <summary>
    /// Owns one reference to a COM object; Dispose releases it (once).
    /// </summary>
    internal class ComObject : IDisposable
    {
        private object _object;

        private ComObject(object comObject)
        {
            _object = comObject;
        }

        public static ComObject Wrap(object comObject)
        {
            return new ComObject(comObject);
        }

        /// <summary>
        /// Throws InvalidCastException when the object does not implement T.
        /// </summary>
        public ComInterface<T> QueryInterface<T>()
            where T : class
        {
            return new ComInterface<T>(_object);
        }

        public void Dispose()
        {
            if (_object != null)
            {
                Marshal.ReleaseComObject(_object);
                _object = null;
            }
        }
    }

    /// <summary>
    /// One interface of a COM object, holding a reference of its own, released by Dispose.
    /// </summary>
    internal class ComInterface<T> : IDisposable
        where T : class
    {
        internal ComInterface(object comObject)
        {
            var unknown = Marshal.GetIUnknownForObject(comObject);
            try
            {
                // Marshalling the pointer again counts one more reference on the runtime wrapper,
                // which Dispose gives back without touching the owner's reference.
                Interface = (T)Marshal.GetObjectForIUnknown(unknown);
            }
            finally
            {
                Marshal.Release(unknown);
            }
        }

        public T Interface { get; private set; }

        public void Dispose()
        {
            if (Interface != null)
            {
                Marshal.ReleaseComObject(Interface);
                Interface = null;
            }
        }
    }
}
