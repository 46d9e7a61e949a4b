namespace IXDEFEN.RocketUI
{
  /// <summary>
  /// The colours a UI subtree uses; System follows the Windows app mode.
  /// </summary>
  public enum ColorMode
  {
    Light,
    Dark,
    System,
  }
}
