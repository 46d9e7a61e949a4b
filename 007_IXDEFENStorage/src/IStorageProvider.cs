using IXDEFEN.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace IXDEFEN.Storage
{
    public interface IStorageProvider : IStartable, IDisposable, INotifyPropertyChanged
    {
        IDiskCollection Disks { get; }
        IVolumeCollection Volumes { get; }
        IEnumerable<char> AvailableDriveLetters { get; }

        Task StartAsync();
        Task RefreshAsync();

        event EventHandler<DiskEventArgs> DiskArrived;
        event EventHandler<DiskEventArgs> DiskDeparted;
        event EventHandler<DiskEventArgs> DiskModified;
        event EventHandler<DiskEventArgs> DiskRelatedVolumesChanged;

        event EventHandler<VolumeEventArgs> VolumeArrived;
        event EventHandler<VolumeEventArgs> VolumeDeparted;
        event EventHandler<VolumeEventArgs> VolumeModified;
        event EventHandler<VolumeEventArgs> VolumeRelatedDisksChanged;
        event EventHandler<VolumeEventArgs> VolumeMountPointsChanged;
        event EventHandler<VolumeEventArgs> VolumeFileSystemModified;

        event EventHandler<PartitionEventArgs> PartitionArrived;
        event EventHandler<PartitionEventArgs> PartitionDeparted;
        event EventHandler<PartitionEventArgs> PartitionModified;

        /// <summary>
        /// Plain EventArgs carries no letters; read AvailableDriveLetters for the new set.
        /// </summary>
        event EventHandler<EventArgs> AvailableDriveLettersChanged;
    }
}
