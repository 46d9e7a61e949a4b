/*
 * Represents an MBR partition, holding the one-byte type code, the boot and recognized flags and
 * the hidden sector count from the MBR part of the VDS properties. All four are set in the Update
 * override, which the base constructor already runs once, so the constructor body stays empty.
 */
using IXDEFEN.Storage.Vds;



namespace IXDEFEN.Storage
{
    internal class MbrPartition : Partition, IMbrPartition
    {
        private byte _partitionType;
        private bool _isBootable;
        private bool _isRecognizedPartition;
        private uint _hiddenSectorCount;


        public MbrPartition(Disk disk, VDS_PARTITION_PROP properties) : base(disk, properties)
        {
        }


        protected override void Update(VDS_PARTITION_PROP properties)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            // The shared fields (style, size, drive letter, formats) are refreshed before the
            // MBR-specific ones.
            base.Update(properties);

            PartitionType = properties.TypedInfo.Mbr.partitionType;
            IsBootable = properties.TypedInfo.Mbr.bootIndicator;
            IsRecognizedPartition = properties.TypedInfo.Mbr.recognizedPartition;
            HiddenSectorCount = properties.TypedInfo.Mbr.hiddenSectors;
        }


        public byte PartitionType
        {
            get { return _partitionType; }
            private set { Set(ref _partitionType, value); }
        }

        public bool IsBootable
        {
            get { return _isBootable; }
            private set { Set(ref _isBootable, value); }
        }

        public bool IsRecognizedPartition
        {
            get { return _isRecognizedPartition; }
            private set { Set(ref _isRecognizedPartition, value); }
        }

        public uint HiddenSectorCount
        {
            get { return _hiddenSectorCount; }
            private set { Set(ref _hiddenSectorCount, value); }
        }
    }
}
