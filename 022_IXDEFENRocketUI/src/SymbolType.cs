namespace IXDEFEN.RocketUI
{
  /// <summary>
  /// Symbols a view shows beside a state.
  /// </summary>
  public enum SymbolType
  {
    Lock,
    Unlock,
    CheckmarkCircleSolid,
  }

  /// <summary>
  /// How a state is shown: plain, active, or as a warning or error.
  /// </summary>
  public enum StatusType
  {
    Normal,
    Active,
    Warning,
    Error,
  }
}
