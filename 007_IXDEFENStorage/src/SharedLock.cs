/*
 * Pairs a VolumeLock with a hand-kept count; AddRef and Release only move the counter and never
 * touch the lock itself.
 */
using System;

namespace IXDEFEN.Storage;

public class SharedLock(VolumeLock volumeLock) : IDisposable
{
    ~SharedLock() { Dispose(false); }

    public VolumeLock ActualLock { get; private set; } = volumeLock;

    private int _referenceCount = 0;

    public void AddRef() { _referenceCount++; }

    /// <summary>
    /// Returns the new count; for example, one AddRef followed by one Release returns 0.
    /// </summary>
    public int Release() { return --_referenceCount; }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        ActualLock?.Dispose();
        ActualLock = null;
    }
}
