/*
 * Declares an attached nullable HT property that any DependencyObject can carry, read and written
 * through GetResult and SetResult. Its change callback runs no code, so setting the property only
 * stores the value.
 */
using System.Windows;
using IXDEFEN.RocketUI.Native;

namespace IXDEFEN.RocketUI
{
  /// <summary>
  /// Uses native API
  /// </summary>
  public static class HitTest
  {
    #region Properties
    public static readonly DependencyProperty ResultProperty =
        DependencyProperty.RegisterAttached("Result", typeof(HT?), typeof(HitTest), new PropertyMetadata(null, new PropertyChangedCallback(ResultChanged)));

    public static HT? GetResult(DependencyObject obj)
    {
      return (HT?)obj.GetValue(ResultProperty);
    }

    public static void SetResult(DependencyObject obj, HT? value)
    {
      obj.SetValue(ResultProperty, value);
    }

    private static void ResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      
    }
    #endregion
  }
}
