using IXDEFEN.Storage.Vds;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace IXDEFEN.Storage.Com
{
    /// <summary>
    /// Enumerates the objects of a service enumerator; each object is handed out as a ComObject
    /// the receiver owns.
    /// </summary>
    internal class EnumVdsObject : IEnumerable<ComObject>, IDisposable
    {
        private IEnumVdsObject _enumerator;

        private EnumVdsObject(IEnumVdsObject enumerator)
        {
            _enumerator = enumerator;
        }

        public static EnumVdsObject Wrap(IEnumVdsObject enumerator)
        {
            return new EnumVdsObject(enumerator);
        }

        public IEnumerator<ComObject> GetEnumerator()
        {
            // Next returns S_FALSE with nothing fetched at the end.
            while (_enumerator.Next(1, out object item, out uint fetched) == 0 && fetched == 1)
            {
                yield return ComObject.Wrap(item);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            if (_enumerator != null)
            {
                Marshal.ReleaseComObject(_enumerator);
                _enumerator = null;
            }
        }
    }
}
