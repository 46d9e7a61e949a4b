using Microsoft.Win32;

namespace IXDEFEN.RocketUI
{
  /// <summary>
  /// Provides information about the system theme (Dark/Light).
  /// </summary>
  internal static class SystemTheme
  {
    #region Properties
    /// <summary>
    /// Indicates whether Windows is currently using a light or dark theme, which is mode bound (i.e., an app can use one mode, while Windows uses another; or vice versa).
    /// </summary>
    public static bool IsUsingLightColors
    {
      get
      {
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Themes\\Personalize"))
        {
          // A missing key, a missing value or a non-DWORD value counts as light; a value of 0
          // means dark.
          return key?.GetValue("AppsUseLightTheme") is int appsUseLightTheme ? (appsUseLightTheme != 0) : true;
        }
      }
    }
    #endregion
  }
}
