/*
 * Represents a GPT partition on a disk, adding its type GUID, attributes, name and an ID on top of
 * the shared partition state. The base constructor already calls the overridden Update, so type,
 * attributes and name are filled from the same VDS_PARTITION_PROP before this constructor body
 * runs. Later refreshes come through Partition.Update, and a type change runs on the VDS queue and
 * then re-reads the properties from VDS.
 */
using System;
using System.Threading.Tasks;
using IXDEFEN.Storage.Vds;



namespace IXDEFEN.Storage
{
    internal class GptPartition : Partition, IGptPartition
    {
        private Guid _partitionType;
        private GptPartitionAttributes _attributes;
        private string _name;


        public GptPartition(Disk disk, VDS_PARTITION_PROP properties) : base(disk, properties)
        {
            // PartitionID is set only here and is never refreshed, because neither Update touches
            // it.
            PartitionID = properties.TypedInfo.Gpt.partitionId;
        }


        protected override void Update(VDS_PARTITION_PROP properties)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            base.Update(properties);

            PartitionType = properties.TypedInfo.Gpt.partitionType;
            Attributes = properties.TypedInfo.Gpt.attributes;
            Name = properties.TypedInfo.Gpt.Name;
        }


        public Guid PartitionID { get; }

        public Guid PartitionType
        {
            get { return _partitionType; }
            private set { Set(ref _partitionType, value); }
        }

        public GptPartitionAttributes Attributes
        {
            get { return _attributes; }
            private set { Set(ref _attributes, value); }
        }

        public string Name
        {
            get { return _name; }
            private set { Set(ref _name, value); }
        }



        public Task ChangeTypeAsync(Guid partitionType, bool force)
        {
            return Disk.StorageProvider.VdsQueue.InvokeAsync(() =>
            {
                var changeTypeParameters = new CHANGE_PARTITION_TYPE_PARAMETERS
                {
                    style = PartitionStyle.GPT,
                    partitionType = new CHANGE_PARTITION_TYPE_PARAMETERS_PARTITIONTYPE
                    {
                        gptPartitionType = partitionType,
                    },
                };

                using (var advancedDisk = Disk.VdsObject.QueryInterface<IVdsAdvancedDisk2>())
                {
                    // VDS identifies the partition by its byte offset, not by its number; force is
                    // passed through unchanged.
                    advancedDisk.Interface.ChangePartitionType((ulong)Offset,
                        force,
                        ref changeTypeParameters);
                }

                // Re-reads the properties so PartitionType shows what VDS now reports rather than
                // the requested GUID.
                Update();
            });
        }
    }
}
