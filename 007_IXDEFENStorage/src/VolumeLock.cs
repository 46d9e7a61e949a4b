using System;

namespace IXDEFEN.Storage;

using NativeIO;

/// <summary>
/// Create an object of this type to lock a volume to prevent removal.  You should manually
/// call Dispose when you are done or use the using clause, which will issue Dispose for you.
/// This object is needed to be created before trying to resize a volume for example.
/// </summary>
public class VolumeLock : IDisposable
{
    /// <summary>
    /// Control codes sent through DeviceIoControl on the open volume handle.
    /// </summary>
    private const int FSCTL_LOCK_VOLUME = 589848;
    private const int FSCTL_UNLOCK_VOLUME = 589852;
    private const int FSCTL_DISMOUNT_VOLUME = 589856;
    private NativeFile _volumeFile;

    public VolumeLock(IVolume volume)
    {
        _volumeFile = NativeFile.OpenDevice(volume.FilePath,
            NativeFile.DeviceAccessFlags.ReadWrite | NativeFile.DeviceAccessFlags.ReadAttributes);
        // If locking fails the handle is closed here, because the caller never gets an object to
        // dispose.
        try 
        { 
            Lock();
        }
        catch
        {
            _volumeFile.Dispose();
            _volumeFile = null;
            throw;
        }
    }

    private void Lock() => NativeFileDeviceIoControlExtensions.DeviceIoControl(_volumeFile, FSCTL_LOCK_VOLUME);

    private void Unlock() => NativeFileDeviceIoControlExtensions.DeviceIoControl(_volumeFile, FSCTL_UNLOCK_VOLUME);

    private void Dismount() => NativeFileDeviceIoControlExtensions.DeviceIoControl(_volumeFile, FSCTL_DISMOUNT_VOLUME);

    ~VolumeLock() { Dispose(false); }

    protected virtual void Dispose(bool disposing)
    {
        // A null handle means the lock is already released, so a repeated Dispose does nothing.
        if (_volumeFile != null)
        {
            // Dismount runs while the volume is still locked, then unlock; both need the handle,
            // so it is closed last.
            Dismount();
            Unlock();
            _volumeFile.Dispose();
            _volumeFile = null;
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
