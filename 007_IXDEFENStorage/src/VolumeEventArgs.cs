/*
 * Event data naming the volume that a volume event refers to.
 */
namespace IXDEFEN.Storage
{
  public class VolumeEventArgs
  {
    public VolumeEventArgs(IVolume volume)
    {
      Volume = volume;
    }

    public IVolume Volume { get; }
  }
}
