/*
 * Base for partitions on a disk: it keeps state read from VDS partition properties, plus a drive
 * letter and supported file-system formats that are queried separately. It also exposes async
 * operations that run on the StorageProvider's VDS queue. Toward VDS, each partition is addressed
 * by its byte Offset, which together with Disk also defines equality. Get picks the concrete
 * subtype from the partition style. OnModified and the parameterless Update re-read the properties
 * by offset and pass them to the virtual Update, which subclasses extend. The drive letter and
 * format lookups swallow failures and fall back to null or an empty array.
 */
using System;
using System.Threading.Tasks;
using IXDEFEN.Storage.Core;
using IXDEFEN.Storage.Helpers;
using IXDEFEN.NativeIO;
using IXDEFEN.Storage.Vds;



namespace IXDEFEN.Storage
{
    internal abstract class Partition : StorageObject, IPartition
    {
        private SupportedFileSystemFormat[] _supportedFileSystemFormats;
        private char? _driveLetter;
        private long _size;
        private bool _isSystemPartition;
        private PartitionStyle _style;


        protected Partition(Disk disk, VDS_PARTITION_PROP properties) : base(disk.StorageProvider)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            Disk = disk;
            PartitionNumber = (int)properties.ulPartitionNumber;
            Offset = (long)properties.ullOffset;

            // This virtual call runs the subclass Update override before the subclass constructor
            // body has executed.
            Update(properties);
        }


        protected virtual void Update(VDS_PARTITION_PROP properties)
        {
            Disk.StorageProvider.VdsQueue.VerifyIsInQueue();

            // Both native lookups run before any property is set, and each returns null on failure
            // instead of throwing.
            var newDriveLetter = TryGetDriveLetter();
            // A null result (offline disk, removable media or a VDS error) becomes an empty array,
            // so SupportedFileSystemFormats is non-null after every Update.
            var newSupportedFileSystemFormats = TryGetSupportedFileSystemFormats() ?? Array.Empty<SupportedFileSystemFormat>();
            {
                Style = properties.PartitionStyle;
                // True only when VDS_PTF_SYSTEM is among the partition flags.
                IsSystemPartition = properties.ulFlags.HasFlag(VDS_PARTITION_FLAG.VDS_PTF_SYSTEM);
                Size = (long) properties.ullSize;

                DriveLetter = newDriveLetter;
                SupportedFileSystemFormats = newSupportedFileSystemFormats;
            };
        }



        private char? TryGetDriveLetter()
        {
            Disk.StorageProvider.VdsQueue.VerifyIsInQueue();

            // Offline disks and removable media are not queried; both give a null drive letter.
            if (!Disk.IsOnline)
            {
                return null;
            }

            if (Disk.IsRemovableMedia)
            {
                return null;
            }

            try
            {
                // Any exception from the interface query or the call is caught and reported as no
                // drive letter.
                using (var advancedDisk = Disk.VdsObject.QueryInterface<IVdsAdvancedDisk>())
                {
                    return advancedDisk.Interface.GetDriveLetter((ulong)Offset);
                }
            }
            catch
            {
                return null;
            }
        }

        public SupportedFileSystemFormat[] SupportedFileSystemFormats
        {
            get { return _supportedFileSystemFormats; }
            private set { Set(ref _supportedFileSystemFormats, value); }
        }

        private SupportedFileSystemFormat[] TryGetSupportedFileSystemFormats()
        {
            Disk.StorageProvider.VdsQueue.VerifyIsInQueue();

            // Uses the same guards and catch-all as TryGetDriveLetter, returning null rather than
            // throwing.
            if (!Disk.IsOnline)
            {
                return null;
            }

            if (Disk.IsRemovableMedia)
            {
                return null;
            }

            try
            {
                using (var diskPartitionMF = Disk.VdsObject.QueryInterface<IVdsDiskPartitionMF>())
                {
                    diskPartitionMF.Interface.QueryPartitionFileSystemFormatSupport((ulong)Offset, out var ppFormatSupportProp, out int plNumberOfFormatSupportProps);
                    using (new VdsPtr(ppFormatSupportProp))
                    {
                        // VDS returns plNumberOfFormatSupportProps structs back to back, and the
                        // loop reads one and then advances the pointer by one struct size; with 3
                        // entries it reads at 0, 1 and 2 struct sizes past the start. A count of 0
                        // yields an empty array.
                        var formatSupports = new SupportedFileSystemFormat[plNumberOfFormatSupportProps];
                        for (int i = 0; i < plNumberOfFormatSupportProps; i++)
                        {
                            formatSupports[i] = new SupportedFileSystemFormat(ppFormatSupportProp.ReadStruct<VDS_FILE_SYSTEM_FORMAT_SUPPORT_PROP>());
                            ppFormatSupportProp = ppFormatSupportProp.Add<VDS_FILE_SYSTEM_FORMAT_SUPPORT_PROP>();
                        }
                        return formatSupports;
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        public char? DriveLetter
        {
            get { return _driveLetter; }
            private set { Set(ref _driveLetter, value); }
        }

        public long Size
        {
            get { return _size; }
            private set { Set(ref _size, value); }
        }

        public bool IsSystemPartition
        {
            get { return _isSystemPartition; }
            private set { Set(ref _isSystemPartition, value); }
        }

        public PartitionStyle Style
        {
            get { return _style; }
            private set { Set(ref _style, value); }
        }

        internal Disk Disk { get; }
        IDisk IPartition.Disk => Disk;

        public int PartitionNumber { get; }

        public long Offset { get; }


        /// <summary>
        /// Equal only for the same concrete type at the same offset on the same disk, as
        /// GetHashCode also combines disk and offset.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Partition otherPartition)
            {
                if (otherPartition.GetType().Equals(GetType()))
                {
                    return otherPartition.Disk.Equals(Disk) && otherPartition.Offset.Equals(Offset);
                }
            }

            return false;
        }

        public override int GetHashCode()
        {
            // XOR of disk and offset hashes; for offset 1048576 the long hash is 1048576, which is
            // then XORed with the disk's hash, so equal partitions hash alike.
            return Disk.GetHashCode() ^ Offset.GetHashCode();
        }

        public override string ToString()
        {
            // Shows style, size and offset in bytes, for example "GPT: 104857600@1048576".
            return $"{Style}: {Size}@{Offset}";
        }



        public Task AssignDriveLetterAsync(char driveLetter)
        {
            return Disk.StorageProvider.VdsQueue.InvokeAsync(() =>
            {
                using (var advancedDisk = Disk.VdsObject.QueryInterface<IVdsAdvancedDisk>())
                {
                    // This only asks VDS to assign the letter; DriveLetter changes only when a
                    // later Update re-reads it.
                    advancedDisk.Interface.AssignDriveLetter((ulong)Offset, driveLetter);
                }
            });
        }

        public Task DeleteAsync(bool force)
        {
            return Disk.StorageProvider.VdsQueue.InvokeAsync(() =>
            {
                using (var advancedDisk = Disk.VdsObject.QueryInterface<IVdsAdvancedDisk>())
                {
                    // force is passed for both of DeletePartition's flag arguments.
                    advancedDisk.Interface.DeletePartition((ulong)Offset, force, force);
                    // Makes the disk's collection re-query its whole partition list from VDS; the
                    // offset itself is not used there.
                    Disk.Partitions.OnPartitionDeparted(Offset);
                }
            });
        }



        public Task FormatAsync(string fileSystemType,
            short fileSystemRevision,
            int desiredUnitAllocationSize,
            string label,
            bool enableCompression,
            bool quick,
            bool force)
        {
            return Disk.StorageProvider.VdsQueue.InvokeAsync(() =>
            {
                using (var diskPartitionMF = Disk.VdsObject.QueryInterface<IVdsDiskPartitionMF>())
                {
                    // The unsigned casts reinterpret the bits, so an allocation size of -1 becomes
                    // 4294967295. force, quick and enableCompression are passed in a different
                    // order than FormatAsync declares them.
                    var asyncOutput = diskPartitionMF.Interface.FormatPartitionEx((ulong)Offset,
                        fileSystemType,
                        (ushort)fileSystemRevision,
                        (uint)desiredUnitAllocationSize,
                        label,
                        force,
                        quick,
                        enableCompression);

                    // The VDS async output is wrapped on the same queue and handed back as a Task
                    // from the queued lambda.
                    return VdsAsync.Wrap(Disk.StorageProvider.VdsQueue, asyncOutput).AsTask();
                }
            });
        }

        protected override void Dispose(bool disposing)
        {
        }

        internal static Partition Get(Disk disk, VDS_PARTITION_PROP partitionProperties)
        {
            disk.StorageProvider.VdsQueue.VerifyIsInQueue();

            // GPT and MBR get their own subtypes and Unknown a generic one; any other style value
            // throws ArgumentException.
            switch (partitionProperties.PartitionStyle)
            {
                case PartitionStyle.GPT:
                    return new GptPartition(disk, partitionProperties);
                case PartitionStyle.MBR:
                    return new MbrPartition(disk, partitionProperties);
                case PartitionStyle.Unknown:
                    return new UnknownPartition(disk, partitionProperties);
                default:
                    throw new ArgumentException();
            }
        }

        internal void OnModified()
        {
            Disk.StorageProvider.VdsQueue.VerifyIsInQueue();

            // Properties are refreshed before the event is raised, so handlers see the new values.
            Update();
            StorageProvider.InvokePartitionModified(this);
        }

        protected void Update()
        {
            // The queue check is done in the virtual Update this calls.
            using (var advancedDisk = Disk.VdsObject.QueryInterface<IVdsAdvancedDisk>())
            {
                // The properties are re-read by offset, so a partition must still exist at the
                // same Offset for this to succeed.
                var partitionProperties = advancedDisk.Interface.GetPartitionProperties((ulong)Offset);
         
                Update(partitionProperties);
            }
        }
    }
}
