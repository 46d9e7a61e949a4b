namespace IXDEFEN.RocketUI
{
  /// <summary>
  /// A size in whole device pixels or dots.
  /// </summary>
  public struct Int32Size
  {
    public int Width { get; set; }
    public int Height { get; set; }
  }
}
