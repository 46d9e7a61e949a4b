/*
 * Offset and size pair, printed as size then offset, e.g. "4096 @ 0".
 */
using IXDEFEN.Storage.Com;
using IXDEFEN.Storage.Vds;

namespace IXDEFEN.Storage
{
  public struct Extent
  {
    public long StartingOffset;
    public long Size;

    public override string ToString()
    {
      return string.Format("{0} @ {1}",Size,StartingOffset);
    }
  }
}
