/*
 * Locks a volume and returns an IDisposable. The callback receives the volume and answers whether
 * to retry.
 */
using System;

namespace IXDEFEN.Storage
{
    public interface IVolumeLockService
    {
        IDisposable Lock(IVolume volume, Func<IVolume, bool> retryCallback);
    }
}
