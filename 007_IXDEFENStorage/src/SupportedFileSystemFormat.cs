/*
 * Managed copy of one VDS file-system format support record. It turns the flags into three
 * booleans and copies the revision, the allowed and default allocation unit sizes, and the name.
 */
using IXDEFEN.Storage.Native;
using IXDEFEN.Storage.Vds;
using System.Linq;

namespace IXDEFEN.Storage
{
  public struct SupportedFileSystemFormat
  {
    public bool IsDefault;
    public bool IsPreviousRevision;
    public bool IsRecommended;
    public short Revision;
    public int[] AllowedUnitAllocationSizes;
    public int DefaultUnitAllocationSize;
    public string Name;

    /// <summary>
    /// Unsigned native values are cast to signed fields. In an unchecked context, a value above the
    /// signed maximum wraps to a negative number.
    /// </summary>
    internal SupportedFileSystemFormat(VDS_FILE_SYSTEM_FORMAT_SUPPORT_PROP native)
    {
      IsDefault = native.ulFlags.HasFlag(VDS_FILE_SYSTEM_FORMAT_SUPPORT_FLAG.VDS_FSS_DEFAULT);
      IsPreviousRevision = native.ulFlags.HasFlag(VDS_FILE_SYSTEM_FORMAT_SUPPORT_FLAG.VDS_FSS_PREVIOUS_REVISION);
      IsRecommended = native.ulFlags.HasFlag(VDS_FILE_SYSTEM_FORMAT_SUPPORT_FLAG.VDS_FSS_RECOMMENDED);
      Revision = (short)native.usRevision;
      // Select and ToArray build a new array, so later changes to the native array do not reach
      // this one.
      AllowedUnitAllocationSizes = native.rgulAllowedUnitAllocationSizes.Select(v => (int)v).ToArray();
      DefaultUnitAllocationSize = (int)native.ulDefaultUnitAllocationSize;
      Name = native.wszName;
    }
  }
}
