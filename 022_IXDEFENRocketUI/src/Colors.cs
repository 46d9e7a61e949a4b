using IXDEFEN.RocketUI.Native;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace IXDEFEN.RocketUI
{
  /// <summary>
  /// Stores app-defined resources.
  /// </summary>
  internal class ThemeColorsDictionary : ResourceDictionary
  {
    #region Constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="ThemeColorsDictionary"/> class.
    /// </summary>
    internal ThemeColorsDictionary(Uri colorsUri)
    {
      // Setting Source loads the colour XAML into this dictionary; a URI that does not resolve
      // throws here.
      this.Source = colorsUri;
    }
    #endregion

    #region Types
    internal static readonly Uri DarkColorsUri = new Uri("pack://application:,,,/IXDEFEN.RocketUI;component/Themes/Generic/Colors-Dark.xaml");
    internal static readonly Uri LightColorsUri = new Uri("pack://application:,,,/IXDEFEN.RocketUI;component/Themes/Generic/Colors-Light.xaml");
    private static readonly Uri DefaultColorsUri = new Uri("pack://application:,,,/IXDEFEN.RocketUI;component/Themes/Generic/Colors.xaml");
    #endregion

    #region Methods
    /// <summary>
    /// Only one ThemeColorsDictionary is kept per element: any earlier one is removed before this
    /// one is added, so applying repeatedly never stacks dictionaries.
    /// </summary>
    internal void ApplyTo(FrameworkElement frameworkElement)
    {
      ThemeColorsDictionary existingColorDictionary = frameworkElement.Resources.MergedDictionaries.OfType<ThemeColorsDictionary>().FirstOrDefault();
      if (existingColorDictionary is not null)
        frameworkElement.Resources.MergedDictionaries.Remove(existingColorDictionary);
      frameworkElement.Resources.MergedDictionaries.Add(this);

      // Refreshes this element, each visual ancestor, then the application resources, so
      // dictionaries loaded before the swap pick up the new colours.
      RefreshColors(frameworkElement);
      RefreshColors(Application.Current.Resources);
    }

    /// <summary>
    /// Walks merged dictionaries depth-first. Reassigning Source to its own value makes WPF reload
    /// that dictionary, which re-resolves its colour references against the colours now in effect.
    /// </summary>
    private void RefreshColors(ResourceDictionary resources)
    {
      foreach (ResourceDictionary dictionary in resources.MergedDictionaries)
      {
        // Set the source for colors-dependent dictionaries only
        if (dictionary.Source != null)
        {
          // Need to use OriginalString because Source isn't in the same format as those uris unless it came from App.xaml rather than Colors.xaml
          if (dictionary.Source == DarkColorsUri ||
              dictionary.Source == LightColorsUri ||
              dictionary.Source.OriginalString == "/IXDEFEN.RocketUI;component/Themes/Generic/ListBox.xaml")
            dictionary.Source = dictionary.Source;
        }

        // Recurses into every merged dictionary, including ones that were not reloaded, because a
        // matching dictionary can sit at any depth.
        RefreshColors(dictionary);
      }
    }

    /// <summary>
    /// Climbs the visual tree to the root; each ancestor's resources are refreshed, not only the
    /// element's own.
    /// </summary>
    private void RefreshColors(FrameworkElement frameworkElement)
    {
      RefreshColors(frameworkElement.Resources);

      FrameworkElement parent = VisualTreeHelper.GetParent(frameworkElement) as FrameworkElement;
      if (parent is not null)
        RefreshColors(parent);
    }
    #endregion
  }

  /// <summary>
  /// Provides a theme (Dark/Light/System) to the current element and its descendant HWNDs, allowing
  /// the separation of individual WPF UI from the overall application content.
  /// </summary>
  public static class Theme
  {
    #region Types
    /// <summary>
    /// Weak keys let elements be collected while still in the table; the value is the last colours
    /// URI applied to that element.
    /// </summary>
    private static readonly ConditionalWeakTable<FrameworkElement, Uri> _lastAppliedColorsUriByFrameworkElement = new ConditionalWeakTable<FrameworkElement, Uri>();
    #endregion

    #region Properties
    // Microsoft.Win32.UserPreferenceChangedEventHandler
    private static readonly DependencyProperty UserPreferencedChangedHandlerProperty =
        DependencyProperty.RegisterAttached("UserPreferencedChangedHandler", typeof(Microsoft.Win32.UserPreferenceChangedEventHandler), typeof(Theme), new PropertyMetadata(null));

    /// <summary>
    /// The property for the color mode to be used for the UI subtree.
    /// </summary>
    public static readonly DependencyProperty ColorsProperty =
        DependencyProperty.RegisterAttached("Colors", typeof(ColorMode?), typeof(Theme), new FrameworkPropertyMetadata(null, OnColorsChanged));

    /// <summary>
    /// Holds the exact delegate subscribed to SystemEvents, so the same instance can be
    /// unsubscribed later.
    /// </summary>
    private static Microsoft.Win32.UserPreferenceChangedEventHandler GetUserPreferencedChangedHandler(DependencyObject obj)
    {
      return (Microsoft.Win32.UserPreferenceChangedEventHandler)obj.GetValue(UserPreferencedChangedHandlerProperty);
    }

    private static void SetUserPreferencedChangedHandler(DependencyObject obj, Microsoft.Win32.UserPreferenceChangedEventHandler value)
    {
      obj.SetValue(UserPreferencedChangedHandlerProperty, value);
    }

    /// <summary>
    /// Gets the <see cref="IXDEFEN.RocketUI.ColorMode" /> property for a given <see cref="DependencyObject"/> element.
    /// </summary>
    /// <param name="obj">The element to get the value of <see cref="IXDEFEN.RocketUI.ColorMode" /> for.</param>
    /// <returns>The current <see cref="IXDEFEN.RocketUI.ColorMode" /> value.</returns>
    public static ColorMode? GetColors(DependencyObject obj)
    {
      return (ColorMode?)obj.GetValue(ColorsProperty);
    }

    /// <summary>
    /// Sets the value for the color mode for a given <see cref="DependencyObject"/> element.
    /// </summary>
    /// <param name="obj">The element to set the <see cref="IXDEFEN.RocketUI.ColorMode" /> for.</param>
    /// <param name="value">The value to be used for the <see cref="IXDEFEN.RocketUI.ColorMode" /> property of the given <paramref name="obj"/>.</param>
    public static void SetColors(DependencyObject obj, ColorMode? value)
    {
      obj.SetValue(ColorsProperty, value);
    }

    /*
     * This method is invoked when explicitly setting a value in XAML, changing a style, or when changing the DependencyProperty value through
     * SetValue/SetColors. With each such invocation, the entire visual subtree below the element to which the
     * value was applied has its colors rebound.
     */
    private static void OnColorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // Loaded and Unloaded come from FrameworkElement, so any other DependencyObject throws here.
      if (d is not FrameworkElement frameworkElement)
        throw new InvalidOperationException("Colors must be attached to a Control-derived element.");

      // Removing before adding keeps one subscription per element even when the value changes many
      // times.
      frameworkElement.Loaded -= Control_Loaded;
      frameworkElement.Loaded += Control_Loaded;
      frameworkElement.Unloaded -= Control_Unloaded;
      frameworkElement.Unloaded += Control_Unloaded;

      // An element that is already loaded gets no further Loaded event, so its colours are updated
      // right away.
      if (frameworkElement.IsLoaded)
        UpdateColors(frameworkElement);
    }
    #endregion

    #region Handlers
    /// <summary>
    /// SystemEvents holds a static reference to the handler; without detaching, an unloaded element
    /// would stay reachable and keep being updated.
    /// </summary>
    private static void Control_Unloaded(object sender, RoutedEventArgs e)
    {
      DetachUserPreferencedChangedHandler((FrameworkElement)sender);
    }

    private static void Control_Loaded(object sender, RoutedEventArgs e)
    {
      FrameworkElement frameworkElement = (FrameworkElement)sender;
      AttachUserPreferencedChangedHandler(frameworkElement);
      UpdateColors(frameworkElement);
    }
    #endregion

    #region Utility
    /// <summary>
    /// Detaching first means a repeated Loaded never leaves two handlers subscribed for one
    /// element.
    /// </summary>
    private static void AttachUserPreferencedChangedHandler(FrameworkElement frameworkElement)
    {
      DetachUserPreferencedChangedHandler(frameworkElement);

      // Runs on any user preference change, not only a theme change; UpdateColors returns early
      // when the resolved URI is unchanged.
      Microsoft.Win32.UserPreferenceChangedEventHandler handler = (s, e) =>
      {
        UpdateColors(frameworkElement);
      };
      Microsoft.Win32.SystemEvents.UserPreferenceChanged += handler;
      SetUserPreferencedChangedHandler(frameworkElement, handler);
    }

    private static void DetachUserPreferencedChangedHandler(FrameworkElement frameworkElement)
    {
      Microsoft.Win32.UserPreferenceChangedEventHandler handler = GetUserPreferencedChangedHandler(frameworkElement);
      if (handler is not null)
        Microsoft.Win32.SystemEvents.UserPreferenceChanged -= handler;
    }

    private static void UpdateColors(FrameworkElement frameworkElement)
    {
      // A null value becomes default(ColorMode). Any mode other than Light, including System
      // resolving to dark, maps to the dark colours.
      ColorMode appliedColors = GetColors(frameworkElement).GetValueOrDefault();
      if (appliedColors == ColorMode.System)
        appliedColors = SystemTheme.IsUsingLightColors ? ColorMode.Light : ColorMode.Dark;
      Uri colorsUri = appliedColors == ColorMode.Light ? ThemeColorsDictionary.LightColorsUri : ThemeColorsDictionary.DarkColorsUri;

      // Skips rebuilding when the resolved URI matches the last one applied, so frequent
      // preference events stay cheap.
      if (_lastAppliedColorsUriByFrameworkElement.TryGetValue(frameworkElement, out Uri lastAppliedColorsUri) && colorsUri.Equals(lastAppliedColorsUri))
        return;

      ThemeColorsDictionary colors = new ThemeColorsDictionary(colorsUri);
      colors.ApplyTo(frameworkElement);
      // The table's Add throws on an existing key, so the old entry is removed first.
      _lastAppliedColorsUriByFrameworkElement.Remove(frameworkElement);
      _lastAppliedColorsUriByFrameworkElement.Add(frameworkElement, colorsUri);
    }
    #endregion
  }
}
