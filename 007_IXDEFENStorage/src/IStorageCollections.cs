using IXDEFEN.Storage.Core;

namespace IXDEFEN.Storage
{
    /// <summary>
    /// These add no members; they give each generic collection its own named type.
    /// </summary>
    public interface IDiskCollection : IStorageObjectCollection<IDisk>
    {
    }

    public interface IVolumeCollection : IStorageObjectCollection<IVolume>
    {
    }
}
