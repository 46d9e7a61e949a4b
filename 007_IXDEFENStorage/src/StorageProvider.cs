/*
 * Tracks disks, volumes, partitions and free drive letters through the Virtual Disk Service, using
 * two queues. VDS calls and every collection change run on a dedicated VDS thread, while public
 * events are posted to the dispatcher of the thread that built the provider. A NotificationsSink
 * feeds notification batches into OnNotify, which moves them onto the VDS queue and routes each by
 * target type to Disks or Volumes. Those collections call the Invoke* methods, which post the
 * matching event to the original queue. StartAsync must run before any of this is live.
 */
using Microsoft.Win32.SafeHandles;
using IXDEFEN.Core;
using IXDEFEN.Devices;
using IXDEFEN.Storage.Com;
using IXDEFEN.Storage.Core;
using IXDEFEN.Storage.Exceptions;
using IXDEFEN.Storage.Native;
using IXDEFEN.Storage.Queues;
using IXDEFEN.Storage.Vds;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace IXDEFEN.Storage
{
  public class StorageProvider : PropertyChangedBase, IStorageProvider
  {
    /// <summary>
    /// Created in the public constructor, started on the VDS queue by StartAsync and disposed there
    /// by Dispose.
    /// </summary>
    private readonly NotificationsSink _notificationsSink;

    /// <summary>
    /// Binds the original queue to the calling thread's dispatcher, so every public event is
    /// delivered on whichever thread constructs the provider. VDS work gets its own named thread.
    /// </summary>
    public StorageProvider()
        : this(new DispatcherQueue<NotOriginalThreadException>(Dispatcher.CurrentDispatcher), new DedicatedThreadQueue<NotVdsThreadException>("com.ixdefen.storage.vdsQueue"))
    {
      // The sink is created only after the chained constructor has built the queues and
      // collections that OnNotify uses. It is not started here.
      _notificationsSink = new NotificationsSink(this, OnNotify);
    }

    /// <summary>
    /// Disks and Volumes receive this provider and reach the queues, VdsService and the event
    /// invokers through it.
    /// </summary>
    private StorageProvider(IQueue originalQueue, IQueue vdsQueue)
        : base(originalQueue, vdsQueue)
    {
      OriginalQueue = originalQueue;
      VdsQueue = vdsQueue;
      DeviceProvider = new LocalDeviceProvider();
      VdsService = new VdsService(VdsQueue);
      Disks = new DiskCollection(this);
      Volumes = new VolumeCollection(this);
    }

    internal IQueue OriginalQueue { get; }

    internal IQueue VdsQueue { get; }

    internal IDeviceProvider DeviceProvider { get; }

    internal VdsService VdsService { get; }

    internal DiskCollection Disks { get; }
    /// <summary>
    /// Explicit interface members expose the internal collections under their public interface
    /// types.
    /// </summary>
    IDiskCollection IStorageProvider.Disks => Disks;

    internal VolumeCollection Volumes { get; }
    IVolumeCollection IStorageProvider.Volumes => Volumes;

    /// <summary>
    /// Rewritten only on the VDS queue, at start and on each drive-letter notification. It holds an
    /// empty array until StartAsync has run.
    /// </summary>
    public IEnumerable<char> AvailableDriveLetters
    {
      get
      {
        return _availableDriveLetters;
      }
      private set
      {
        Set(ref _availableDriveLetters, value);
      }
    }
    private IEnumerable<char> _availableDriveLetters = new char[0];

    /// <summary>
    /// Every event below is raised only through InvokeHandler, so handlers run on the original
    /// queue and never on the VDS thread.
    /// </summary>
    public event EventHandler<DiskEventArgs> DiskArrived;
    public event EventHandler<DiskEventArgs> DiskDeparted;
    public event EventHandler<DiskEventArgs> DiskModified;
    public event EventHandler<DiskEventArgs> DiskRelatedVolumesChanged;

    public event EventHandler<VolumeEventArgs> VolumeArrived;
    public event EventHandler<VolumeEventArgs> VolumeDeparted;
    public event EventHandler<VolumeEventArgs> VolumeModified;
    public event EventHandler<VolumeEventArgs> VolumeRelatedDisksChanged;
    public event EventHandler<VolumeEventArgs> VolumeMountPointsChanged;
    public event EventHandler<VolumeEventArgs> VolumeFileSystemModified;

    public event EventHandler<PartitionEventArgs> PartitionArrived;
    public event EventHandler<PartitionEventArgs> PartitionDeparted;
    public event EventHandler<PartitionEventArgs> PartitionModified;

    public event EventHandler<EventArgs> AvailableDriveLettersChanged;

    /// <summary>
    /// The whole start sequence runs as one VDS queue work item. The sink is started first, and any
    /// notification arriving meanwhile is re-posted by OnNotify behind this item. It is therefore
    /// applied only after drive letters, the device provider, the disks and then the volumes have
    /// been loaded.
    /// </summary>
    public async Task StartAsync()
    {
      await VdsQueue.InvokeAsync(() =>
      {
        _notificationsSink.Start();
        AvailableDriveLetters = GetAvailableDriveLetters();
        ((IStartable)DeviceProvider).Start();
        Disks.Refresh();
        Volumes.Refresh();
      });
    }

    /// <summary>
    /// Returns without waiting, before startup has finished, and its exceptions reach no caller.
    /// StartAsync lets a caller wait for both.
    /// </summary>
    public void Start()
    {
      StartAsync();
    }

    /// <summary>
    /// Refreshes the VDS service and then re-enumerates disks before volumes, as StartAsync does.
    /// Drive letters are not recomputed here.
    /// </summary>
    public async Task RefreshAsync()
    {
      await VdsQueue.InvokeAsync(() =>
      {
        VdsService.Refresh();
        Disks.Refresh();
        Volumes.Refresh();
      });
    }

    /// <summary>
    /// Every VDS-side object is released on the VDS thread first. Only after that work completes
    /// are the device provider and the two queues disposed, because the VDS queue must still be
    /// running to carry out the cleanup.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      /*
       * This is a dangerous thing as it uses DispatcherFrame to pump the dispatcher since we are dealing
       * with STA objects however if we did not do this then we would call functions on the origin thread
       * that had to block to be evaluated on the STA thread. Since we are keeping track of the STA objects
       * for cleanup anyways we can just ensure that everything on the STA is gone before actually returning
       * control.
       */
      PumpDispatcherUntil(VdsQueue.InvokeAsync(() =>
        {
          // The sink goes first and VdsService last, after the disks and volumes obtained through
          // it.
          _notificationsSink.Dispose();
          Disks.Dispose();
          Volumes.Dispose();
          VdsService.Dispose();
        }));
      ((IDisposable)DeviceProvider).Dispose();
      (VdsQueue as IDisposable)?.Dispose();
      (OriginalQueue as IDisposable)?.Dispose();
    }

    /// <summary>
    /// Runs a nested dispatcher loop on the calling thread until the task completes. The
    /// continuation posts, at Send priority, an action that clears Continue, and PushFrame returns
    /// once that action runs. GetResult then rethrows any exception the task faulted with, so a
    /// failure during cleanup surfaces from Dispose.
    /// </summary>
    private static void PumpDispatcherUntil(Task task)
    {
      DispatcherFrame frame = new DispatcherFrame();
      // The frame is cleared on this dispatcher, which the calling thread has whether or not it has
      // a synchronization context.
      Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
      task.ContinueWith(t => dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() => frame.Continue = false)));
      Dispatcher.PushFrame(frame);
      task.GetAwaiter().GetResult();
    }

    /// <summary>
    /// Keeps letters that VDS reports as unused, from C upward, whose bit in the GetLogicalDrives
    /// mask is clear, with duplicates removed. Bit n stands for 'A' + n, so the shift is letter -
    /// 65. For mask 0x0C (C and D in use), 'E' gives 1 &lt;&lt; 4 = 16, and 0x0C &amp; 16 = 0, so E
    /// is kept. 'D' gives 8, which is set, so D is dropped.
    /// </summary>
    private IEnumerable<char> GetAvailableDriveLetters()
    {
      VdsQueue.VerifyIsInQueue();
      var logicalDrivesMask = NativeMethods.GetLogicalDrives();
      return VdsService.QueryDriveLetters().Where(letter => !letter.bUsed)
        .Select(letter => letter.wcLetter)
        .Where(letter => letter >= 'C')
        .Where(letter => (logicalDrivesMask & 1 << letter - 65) == 0)
        .Distinct()
        .ToArray();
    }

    /// <summary>
    /// Checks the delegate on the VDS thread but invokes it later on the original queue, without
    /// waiting for the post to finish. A handler subscribed after this call misses the event, and
    /// the event args are built inside the posted action.
    /// </summary>
    private void InvokeHandler(EventHandler<DiskEventArgs> eventHandler, IDisk disk)
    {
      VdsQueue.VerifyIsInQueue();
      if(eventHandler != null)
      {
        OriginalQueue.InvokeAsync(() =>
        {
          eventHandler(this, new DiskEventArgs(disk));
        });
      }
    }

    /// <summary>
    /// Same posting pattern as the disk overload, for volume events.
    /// </summary>
    private void InvokeHandler(EventHandler<VolumeEventArgs> eventHandler, IVolume volume)
    {
      VdsQueue.VerifyIsInQueue();
      if(eventHandler != null)
      {
        OriginalQueue.InvokeAsync(() =>
        {
          eventHandler(this, new VolumeEventArgs(volume));
        });
      }
    }

    /// <summary>
    /// Same posting pattern as the disk overload, for partition events.
    /// </summary>
    private void InvokeHandler(EventHandler<PartitionEventArgs> eventHandler, IPartition partition)
    {
      VdsQueue.VerifyIsInQueue();
      if(eventHandler != null)
      {
        OriginalQueue.InvokeAsync(() =>
        {
          eventHandler(this, new PartitionEventArgs(partition));
        });
      }
    }

    /// <summary>
    /// Same posting pattern for events that carry no data.
    /// </summary>
    private void InvokeHandler(EventHandler<EventArgs> eventHandler)
    {
      VdsQueue.VerifyIsInQueue();
      if(eventHandler != null)
      {
        OriginalQueue.InvokeAsync(() =>
        {
          eventHandler(this, EventArgs.Empty);
        });
      }
    }

    /// <summary>
    /// Called on the VDS queue, mostly by the collections. Each invoker passes its event's current
    /// delegate to the matching InvokeHandler overload.
    /// </summary>
    internal void InvokeDiskArrived(IDisk disk)
      => InvokeHandler(DiskArrived, disk);

    internal void InvokeDiskDeparted(IDisk disk)
      => InvokeHandler(DiskDeparted, disk);

    internal void InvokeDiskModified(IDisk disk)
      => InvokeHandler(DiskModified, disk);

    internal void InvokeDiskRelatedVolumesChanged(IDisk disk)
      => InvokeHandler(DiskRelatedVolumesChanged, disk);


    internal void InvokeVolumeArrived(IVolume volume)
      => InvokeHandler(VolumeArrived, volume);

    internal void InvokeVolumeModified(Volume volume)
      => InvokeHandler(VolumeModified, volume);

    internal void InvokeVolumeRelatedDisksChanged(IVolume volume)
      => InvokeHandler(VolumeRelatedDisksChanged, volume);

    internal void InvokeVolumeDeparted(IVolume volume)
     => InvokeHandler(VolumeDeparted, volume);

    internal void InvokeVolumeFileSystemModified(Volume volume)
      => InvokeHandler(VolumeFileSystemModified, volume);


    internal void InvokePartitionArrived(IPartition partition)
      => InvokeHandler(PartitionArrived, partition);

    internal void InvokePartitionDeparted(IPartition partition)
      => InvokeHandler(PartitionDeparted, partition);

    internal void InvokePartitionModified(IPartition partition)
      => InvokeHandler(PartitionModified, partition);

    internal void InvokeVolumeMountPointsChanged(IVolume volume)
      => InvokeHandler(VolumeMountPointsChanged, volume);

    /// <summary>
    /// Private, because only drive-letter notifications in this class raise it.
    /// </summary>
    private void InvokeAvailableDriveLettersChanged()
     => InvokeHandler(AvailableDriveLettersChanged);


    /// <summary>
    /// The sink may call this from another thread. In that case the whole batch is re-posted to the
    /// VDS queue and this call returns at once; the posted call then finds itself in the queue and
    /// processes the batch.
    /// </summary>
    private void OnNotify(VDS_NOTIFICATION[] notifications)
    {
      if(!VdsQueue.IsInQueue)
      {
        VdsQueue.InvokeAsync(() => OnNotify(notifications));
        return;
      }
      VdsQueue.VerifyIsInQueue();
      foreach(var notification in notifications)
      {
        // A failure in one notification is traced and swallowed so the rest of the batch is still
        // processed.
        try
        {
          // Only disk, volume, drive letter, mount point, file system and partition notifications
          // are acted on. Every other target type is ignored.
          switch(notification.Type)
          {
            case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_DISK:
              ProcessDiskNotification(notification.TypedNotifications.Disk);
              break;
            case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_VOLUME:
              ProcessVolumeNotification(notification.TypedNotifications.Volume);
              break;
            case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_DRIVE_LETTER:
              ProcessDriveLetterNotification(notification.TypedNotifications.DriveLetter);
              break;
            case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_MOUNT_POINT:
              ProcessMountPointNotification(notification.TypedNotifications.MountPoint);
              break;
            case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_FILE_SYSTEM:
              ProcessFileSystemNotification(notification.TypedNotifications.FileSystem);
              break;
            case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_PARTITION:
              ProcessPartitionNotification(notification.TypedNotifications.Partition);
              break;
            case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_PACK:
              break;
            case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_UNKNOWN:
              break;
            case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_SUB_SYSTEM:
              break;
            case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_CONTROLLER:
              break;
            case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_DRIVE:
              break;
            case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_LUN:
              break;
            case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_PORT:
              break;
            case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_PORTAL:
              break;
            case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_TARGET:
              break;
            case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_PORTAL_GROUP:
              break;
            case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_SERVICE:
              break;
          }
        }
        catch(Exception exception)
        {
          Trace.TraceError($"StorageProvider.OnNotify exception: {exception.Message}");
        }
      }
    }

    /// <summary>
    /// Any event other than a mount-point change throws, and OnNotify catches and traces the
    /// exception.
    /// </summary>
    private void ProcessMountPointNotification(MountPointNotification notification)
    {
      switch(notification.Event)
      {
        case MountPointEvent.MountPointsChanged:
          Volumes.OnMountPointsChanged(notification.VolumeID);
          break;
        default:
          throw new InvalidOperationException();
      }
    }

    /// <summary>
    /// Format and shrink progress are ignored; only FileSystemModified reaches the volume
    /// collection, and any other event throws.
    /// </summary>
    private void ProcessFileSystemNotification(FileSystemNotification notification)
    {
      switch(notification.Event)
      {
        case FileSystemEvent.FileSystemModified:
          Volumes.OnFileSystemModifed(notification.VolumeID);
          break;
        case FileSystemEvent.FileSystemFormatProgress:
          break;
        case FileSystemEvent.FileSystemShrinkingProgress:
          break;
        default:
          throw new InvalidOperationException();
      }
    }

    /// <summary>
    /// Both handled events recompute the free-letter set. Only the assigned case also updates the
    /// volume that took the letter.
    /// </summary>
    private void ProcessDriveLetterNotification(DriveLetterNotification notification)
    {
      switch(notification.Event)
      {
        // The letter set is recomputed before subscribers receive the change event.
        case DriveLetterEvent.DriveLetterFreed:
          AvailableDriveLetters = GetAvailableDriveLetters();
          InvokeAvailableDriveLettersChanged();
          break;
        case DriveLetterEvent.DriveLetterAssigned:
          AvailableDriveLetters = GetAvailableDriveLetters();
          Volumes.OnDriveLetterAssigned(notification.VolumeID);
          // The volume update is queued on the VDS queue, so the event is queued behind it and its
          // handlers see the updated volume.
          VdsQueue.InvokeAsync(() => InvokeAvailableDriveLettersChanged());
          break;
        default:
          throw new InvalidOperationException();
      }
    }

    private void WriteToDebugger(VDS_NOTIFICATION[] notifications)
    {
      foreach(var notification in notifications)
      {
        object notificationArguments = null;
        switch(notification.Type)
        {
          case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_PACK:
            notificationArguments = notification.TypedNotifications.Pack;
            break;
          case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_VOLUME:
            notificationArguments = notification.TypedNotifications.Volume;
            break;
          case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_DISK:
            notificationArguments = notification.TypedNotifications.Disk;
            break;
          case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_PARTITION:
            notificationArguments = notification.TypedNotifications.Partition;
            break;
          case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_DRIVE_LETTER:
            notificationArguments = notification.TypedNotifications.DriveLetter;
            break;
          case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_FILE_SYSTEM:
            notificationArguments = notification.TypedNotifications.FileSystem;
            break;
          case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_MOUNT_POINT:
            notificationArguments = notification.TypedNotifications.MountPoint;
            break;
          case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_SUB_SYSTEM:
            notificationArguments = notification.TypedNotifications.SubSystem;
            break;
          case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_CONTROLLER:
            notificationArguments = notification.TypedNotifications.Controller;
            break;
          case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_DRIVE:
            notificationArguments = notification.TypedNotifications.Drive;
            break;
          case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_LUN:
            notificationArguments = notification.TypedNotifications.Lun;
            break;
          case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_PORT:
            notificationArguments = notification.TypedNotifications.Port;
            break;
          case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_PORTAL:
            notificationArguments = notification.TypedNotifications.Portal;
            break;
          case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_TARGET:
            notificationArguments = notification.TypedNotifications.Target;
            break;
          case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_PORTAL_GROUP:
            notificationArguments = notification.TypedNotifications.PortalGroup;
            break;
          case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_SERVICE:
            notificationArguments = notification.TypedNotifications.Service;
            break;
          case VDS_NOTIFICATION_TARGET_TYPE.VDS_NTT_UNKNOWN:
            break;
        }
        if(notificationArguments != null)
        {
          foreach(var field in notificationArguments.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
          {
          }
        }
      }

    }

    /// <summary>
    /// Routes disk events by disk ID. Departure and modification of an unlisted ID are ignored by
    /// DiskCollection, while an arrival is looked up through VDS.
    /// </summary>
    private void ProcessDiskNotification(DiskNotification notification)
    {
      switch(notification.Event)
      {
        case DiskEvent.DiskArrived:
          Disks.OnDiskArrived(notification.DiskID);
          break;
        case DiskEvent.DiskDeparted:
          Disks.OnDiskDeparted(notification.DiskID);
          break;
        case DiskEvent.DiskModified:
          Disks.OnDiskModified(notification.DiskID);
          break;
        default:
          throw new InvalidOperationException();
      }
    }

    /// <summary>
    /// Rebuilding progress and Unknown are ignored, and unlisted events throw and are traced by
    /// OnNotify.
    /// </summary>
    private void ProcessVolumeNotification(VolumeNotification notification)
    {
      switch(notification.Event)
      {
        case VolumeEvent.VolumeArrived:
          Volumes.OnVolumeArrived(notification.VolumeID);
          break;
        case VolumeEvent.VolumeDeparted:
          Volumes.OnVolumeDeparted(notification.VolumeID);
          break;
        case VolumeEvent.VolumeModified:
          Volumes.OnVolumeModified(notification.VolumeID);
          break;
        case VolumeEvent.VolumeRebuildingProgress:
          break;
        case VolumeEvent.Unknown:
          break;
        default:
          throw new InvalidOperationException();
      }
    }

    /// <summary>
    /// A partition is identified by its disk's ID plus its starting offset, and that disk handles
    /// the event.
    /// </summary>
    private void ProcessPartitionNotification(PartitionNotification notification)
    {
      switch(notification.Event)
      {
        case PartitionEvent.PartitionArrived:
          Disks.OnPartitionArrived(notification.DiskID, notification.StartingOffset);
          break;
        case PartitionEvent.PartitionModified:
          Disks.OnPartitionModified(notification.DiskID, notification.StartingOffset);
          break;
        case PartitionEvent.PartitionDeparted:
          Disks.OnPartitionDeparted(notification.DiskID, notification.StartingOffset);
          break;
        default:
          throw new InvalidOperationException();
      }
    }
  }
}
