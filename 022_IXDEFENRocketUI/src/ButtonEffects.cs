/*
 * Scales a button down while it is pressed, switched on through an attached bool property. Turning
 * the property on finds the button at or above the element in the visual tree, centres the
 * element's render transform origin and subscribes to the button's IsPressed changes. Each change
 * then sets a shrinking ScaleTransform on the button or restores the identity transform.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace IXDEFEN.RocketUI
{
  /// <summary>
  /// Provide effects to buttons.
  /// </summary>
  public static class ButtonEffects
  {
    #region Dependency Properties
    public static readonly DependencyProperty ShowPressedEffectProperty =
                DependencyProperty.RegisterAttached("ShowPressedEffect", typeof(bool), typeof(ButtonEffects),
                    new FrameworkPropertyMetadata((bool)false, new PropertyChangedCallback(OnShowPressedEffectChanged)));
    #endregion

    /// <summary>
    /// Returns d itself when it is a ButtonBase, otherwise the nearest ButtonBase ancestor, or null
    /// once the walk passes the tree root.
    /// </summary>
    private static ButtonBase GetButton(DependencyObject d)
    {
      while (d is not null)
      {
        if (d is ButtonBase btn)
          return btn;
        d = VisualTreeHelper.GetParent(d);
      }

      return null;
    }

    public static bool GetShowPressedEffect(UIElement element)
    {
      return (bool)element.GetValue(ShowPressedEffectProperty);
    }
    public static void SetShowPressedEffect(UIElement element, object value)
    {
      element.SetValue(ShowPressedEffectProperty, value);
    }

    private static void OnShowPressedEffectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      bool newValue = (bool)e.NewValue;

      ButtonBase btn = GetButton(d);

      // Wire up handler to the button owning this effect
      DependencyPropertyDescriptor pressedPropertyDesc = DependencyPropertyDescriptor.FromProperty(ButtonBase.IsPressedProperty, typeof(ButtonBase));
      // Removing first keeps at most one subscription per button when the property is set true
      // again, and setting it false only unsubscribes.
      pressedPropertyDesc.RemoveValueChanged(btn, OnButtonPressedChanged);

      if (newValue)
      {
        ((FrameworkElement)d).RenderTransformOrigin = new Point(0.5, 0.5);
        pressedPropertyDesc.AddValueChanged(btn, OnButtonPressedChanged);
      }
    }

    private static void OnButtonPressedChanged(object sender, EventArgs e)
    {
      // The sender here is the button given to AddValueChanged, so the transform below lands on
      // that button.
      ButtonBase btn = GetButton((DependencyObject)sender);

      bool pressed = (bool)btn.GetValue(ButtonBase.IsPressedProperty);

      if (pressed)
      {
        double pressedLength = 3.0d; // px

        double renderWidth = btn.ActualWidth;
        // This scale factor takes 3 px off the rendered size: a width of 100 gives 97/100 = 0.97,
        // and a width under 3 clamps to a scale of 0.
        double xTransform = Math.Max(0.0d, renderWidth - pressedLength) / renderWidth;

        double renderHeight = btn.ActualHeight;
        double yTransform = Math.Max(0.0d, renderHeight - pressedLength) / renderHeight;

        ((FrameworkElement)sender).RenderTransform = new ScaleTransform(xTransform, yTransform);
      }
      else
      {
        ((FrameworkElement)sender).RenderTransform = Transform.Identity;
      }
    }
  }
}
