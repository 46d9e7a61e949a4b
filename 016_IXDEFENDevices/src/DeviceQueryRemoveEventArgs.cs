/*
 * Holds a settable Vetoed flag that stays false until a handler sets it.
 */
namespace IXDEFEN.Devices {
  public class DeviceQueryRemoveEventArgs {
    public bool Vetoed { get; set; }
  }
}
