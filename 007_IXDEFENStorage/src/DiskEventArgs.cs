/*
 * Event data naming the disk that a disk event refers to.
 */
using System;

namespace IXDEFEN.Storage
{
  public class DiskEventArgs:EventArgs
  {
    public DiskEventArgs(IDisk disk)
    {
      Disk = disk;
    }

    public IDisk Disk { get; }
  }
}
