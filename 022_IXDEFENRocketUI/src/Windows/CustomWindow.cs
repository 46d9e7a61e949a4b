/*
 * Extends a WPF window so that buttons and regions from its template act as the window's
 * non-client parts. A message hook answers hit-test queries by hit-testing the visual tree at the
 * cursor, and drives hover, pressed and click states for the minimize, maximize and close buttons,
 * keeping the hovered button across messages. Size changes can pin the minimum height and keep the
 * window centered until the user moves it, which flags set in OnContentRendered and
 * OnLocationChanged track. It also publishes whether owned windows are open, pads the frame while
 * maximized, lays out a rotated ribbon and mirrors IsCloseEnabled onto the system menu.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

using IXDEFEN.RocketUI.Native;

namespace IXDEFEN.RocketUI.Windows
{
    public class CustomWindow : Window
    {
        /// <summary>
        /// Set only by InitializeRibbonOverlay, together with _ribbonContent, and both stay null
        /// when RibbonText was null when the template was applied.
        /// </summary>
        private FrameworkElement _ribbonOverlay;
        private FrameworkElement _ribbonContent;
        /// <summary>
        /// Set once the first content render finishes; before that, location changes are not
        /// counted as user moves.
        /// </summary>
        private bool _contentRendered;
        /// <summary>
        /// Once true it is never reset, so KeepCentered stops recentering for the rest of the
        /// window's life after the user moves it.
        /// </summary>
        private bool _locationChangedByUser;
        /// <summary>
        /// Guards the Left and Top writes in CustomWindow_SizeChanged so that OnLocationChanged
        /// does not mistake them for user moves.
        /// </summary>
        private bool _locationChangingInternally;

        /// <summary>
        /// Only this class holds the key, so outside code can read IsChildDialogOpen while only
        /// UpdateIsChildDialogOpen writes it.
        /// </summary>
        private static readonly DependencyPropertyKey IsChildDialogOpenPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(IsChildDialogOpen),
            typeof(bool),
            typeof(CustomWindow),
            new PropertyMetadata(false));

        public static DependencyProperty IsChildDialogOpenProperty = IsChildDialogOpenPropertyKey.DependencyProperty;

        public bool IsChildDialogOpen
        {
            get { return (bool)GetValue(IsChildDialogOpenProperty); }
            private set { SetValue(IsChildDialogOpenPropertyKey, value); }
        }

        /// <summary>
        /// Registered as attached, but read and written on the window through the
        /// MaximizedBorderThickness wrapper; OnStateChanged sets it on every state change.
        /// </summary>
        public static readonly DependencyProperty MaximizedBorderThicknessProperty =
            DependencyProperty.RegisterAttached("MaximizedBorderThickness", typeof(Thickness), typeof(CustomWindow),
                new PropertyMetadata(new Thickness(0), OnMaximizedBorderThicknessChanged));

        /// <summary>
        /// Button currently shown in the MouseOver state by the non-client mouse handlers, or null
        /// when there is none; the move and leave handlers reset it to Normal before clearing it.
        /// </summary>
        private Button _ncHoveredButton;

        static CustomWindow()
        {
            // Makes the window look up its default style by the CustomWindow type instead of by
            // Window.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomWindow), new FrameworkPropertyMetadata(typeof(CustomWindow)));

            // The template's title-bar buttons send these commands.
            CommandManager.RegisterClassCommandBinding(typeof(CustomWindow), new CommandBinding(SystemCommands.CloseWindowCommand, (s, e) => SystemCommands.CloseWindow((Window)s)));
            CommandManager.RegisterClassCommandBinding(typeof(CustomWindow), new CommandBinding(SystemCommands.MinimizeWindowCommand, (s, e) => SystemCommands.MinimizeWindow((Window)s)));
            CommandManager.RegisterClassCommandBinding(typeof(CustomWindow), new CommandBinding(SystemCommands.MaximizeWindowCommand, (s, e) => SystemCommands.MaximizeWindow((Window)s)));
            CommandManager.RegisterClassCommandBinding(typeof(CustomWindow), new CommandBinding(SystemCommands.RestoreWindowCommand, (s, e) => SystemCommands.RestoreWindow((Window)s)));
        }

        public static readonly DependencyProperty RibbonTextProperty = DependencyProperty.Register(
            "RibbonText", typeof(string), typeof(CustomWindow),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, RibbonTextChanged));

        public static readonly DependencyProperty CloseWithEscProperty = DependencyProperty.Register(
            "CloseWithEsc", typeof(bool), typeof(CustomWindow),
            new PropertyMetadata(false));

        public static readonly DependencyProperty HeightCanShrinkProperty = DependencyProperty.Register(
            "HeightCanShrink", typeof(bool), typeof(CustomWindow),
            new PropertyMetadata(true));

        public static readonly DependencyProperty KeepCenteredProperty = DependencyProperty.Register(
            "KeepCentered", typeof(bool), typeof(CustomWindow),
            new PropertyMetadata(false));

        public CustomWindow()
        {
            // Subscribed in the constructor so that the very first size change already applies
            // HeightCanShrink and KeepCentered.
            SizeChanged += CustomWindow_SizeChanged;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Intentionally set the WindowStartupLocation here (not in Xaml) as a workaround to
            // generate a layout/measure pass on the window. 
            if (WindowStartupLocation == WindowStartupLocation.CenterOwner && Owner == null)
            {
                // This fallback also keeps ownerless windows eligible for KeepCentered, whose
                // check accepts CenterOwner only when there is an owner.
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private void CustomWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // If the window can't shrink set the MinHeight
            // This Workaround fixes a Bug where you are unable to shink the Size of a Window
            if (!HeightCanShrink)
            {
                // Each new height becomes the floor, so while HeightCanShrink is false the window
                // can grow but never get shorter than its latest height.
                MinHeight = e.NewSize.Height;
            }

            // Keep the window centered (on the center of the owner or the screen) after the size of the window has changed
            if ((WindowStartupLocation == WindowStartupLocation.CenterScreen || (WindowStartupLocation == WindowStartupLocation.CenterOwner && Owner != null))
                && KeepCentered && !_locationChangedByUser)
            {
                _locationChangingInternally = true;
                // Moving by half the size difference keeps the center fixed: a width change from
                // 400 to 500 gives -50, so Left moves 50 to the left.
                var widthChange = (e.PreviousSize.Width - e.NewSize.Width) / 2;
                Left = Left + widthChange;

                var heightChange = (e.PreviousSize.Height - e.NewSize.Height) / 2;
                Top = Top + heightChange;
                _locationChangingInternally = false;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Base handling runs first, so an Escape that a focused element has already handled
            // does not close the window.
            if (!e.Handled && e.Key == Key.Escape && CloseWithEsc)
            {
                Close();
            }
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            // Needed to be done asynchronously, because OwnedWindows.Count not updated yet
            Dispatcher.BeginInvoke((System.Action)delegate () { UpdateIsChildDialogOpen(); });
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);

            // Needed to be done asynchronously, because OwnedWindows.Count not updated yet
            Dispatcher.BeginInvoke((System.Action)delegate () { UpdateIsChildDialogOpen(); });
        }

        private void UpdateIsChildDialogOpen()
        {
            // Any owned window counts as an open child, not only modal dialogs.
            bool result = OwnedWindows.Count > 0;
            // Writes only on an actual change, so repeated activation events do not set the
            // property again.
            if (IsChildDialogOpen != result)
            {
                IsChildDialogOpen = result;
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // The hook is added here because the window's HwndSource exists from this point on;
            // all the WndProc handling below depends on it.
            base.OnSourceInitialized(e);

            ((HwndSource)PresentationSource.FromVisual(this)).AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // A handler that sets handled makes its return value the message result and skips
            // default processing; otherwise the returned zero is ignored.
            switch ((WM)msg)
            {
                case WM.NCHITTEST:
                    return OnMessage_WM_NCHITEST(lParam, ref handled);
                case WM.NCLBUTTONDOWN:
                    return OnMessage_WM_NCLBUTTONDOWN(lParam, ref handled);
                case WM.NCLBUTTONUP:
                    return OnMessage_WM_NCLBUTTONUP(lParam, ref handled);
                case WM.NCMOUSEMOVE:
                    return OnMessage_WM_NCMOUSEMOVE(wParam, lParam, ref handled);
                case WM.NCMOUSELEAVE:
                    return OnMessage_WM_NCMOUSELEAVE();
                default:
                    // Other messages are left unhandled and go on to default processing.
                    return IntPtr.Zero;
            }
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);

            if (WindowState == WindowState.Maximized)
            {
                //When maximized to a monitor in the top left corner, the top-left area of the client region is overlapped
                //by the hidden thick border of the window.  This hides text and UI elements at the top-left of the window.
                //To fix this we must subtract thickness of the hidden border.
                MaximizedBorderThickness = new Thickness(
                    SystemParameters.WindowNonClientFrameThickness.Left + SystemParameters.WindowResizeBorderThickness.Left,
                    SystemParameters.WindowNonClientFrameThickness.Top + SystemParameters.WindowResizeBorderThickness.Top - SystemParameters.CaptionHeight,
                    SystemParameters.WindowNonClientFrameThickness.Right + SystemParameters.WindowResizeBorderThickness.Right,
                    SystemParameters.WindowNonClientFrameThickness.Bottom + SystemParameters.WindowResizeBorderThickness.Bottom);
            }
            else
            {
                // Any state other than Maximized drops the inset to zero, so a restored or
                // minimized window has no padding.
                MaximizedBorderThickness = new Thickness(0);
            }
        }

        public static Thickness GetMaximizedBorderThickness(DependencyObject element)
        {
            return (Thickness)element.GetValue(MaximizedBorderThicknessProperty);
        }

        public static void SetMaximizedBorderThickness(DependencyObject element, Thickness value)
        {
            element.SetValue(MaximizedBorderThicknessProperty, value);
        }

        public Thickness MaximizedBorderThickness
        {
            get { return GetMaximizedBorderThickness(this); }
            set { SetMaximizedBorderThickness(this, value); }
        }

        private static void OnMaximizedBorderThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private IntPtr OnMessage_WM_NCMOUSELEAVE()
        {
            // Resets the last hovered button when this message arrives, so that it does not stay
            // highlighted.
            if (_ncHoveredButton != null)
            {
                VisualStateManager.GoToState(_ncHoveredButton, "Normal", true);
                _ncHoveredButton = null;
            }

            return IntPtr.Zero;
        }

        private IntPtr OnMessage_WM_NCMOUSEMOVE(IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // The lParam is split into screen coordinates, which are then mapped to window
            // coordinates for hit testing.
            var screenPoint = ScreenPointFromParam(lParam);
            var buttonUnderMouse = TryGetWindowButtonAtScreenPoint(screenPoint);

            // A different button, or no button, under the cursor ends the old hover; the same
            // button keeps it, which avoids a redundant state change.
            if (_ncHoveredButton != null && !_ncHoveredButton.Equals(buttonUnderMouse))
            {
                VisualStateManager.GoToState(_ncHoveredButton, "Normal", true);
                _ncHoveredButton = null;
            }

            if (buttonUnderMouse != null && !buttonUnderMouse.Equals(_ncHoveredButton))
            {
                // A disabled close button is never highlighted and is not tracked, so no later
                // reset is needed for it.
                bool IsCloseButtonEnabled = (buttonUnderMouse.Name != "PART_closeButton" || IsCloseEnabled);
                if (IsCloseButtonEnabled)
                {
                    VisualStateManager.GoToState(buttonUnderMouse, "MouseOver", true);
                    _ncHoveredButton = buttonUnderMouse;
                }
            }

            return IntPtr.Zero;
        }

        private IntPtr OnMessage_WM_NCLBUTTONUP(IntPtr lParam, ref bool handled)
        {
            var screenPoint = ScreenPointFromParam(lParam);
            var buttonUnderMouse = TryGetWindowButtonAtScreenPoint(screenPoint);

            // Returning without setting handled lets the message go on to default processing, and
            // no click is raised.
            if (buttonUnderMouse != null && buttonUnderMouse.Name == "PART_closeButton" && !IsCloseEnabled)
            {
                // if it is the closebutton and close is disabled, don't trigger the click event
                return IntPtr.Zero;
            }

            if (buttonUnderMouse != null)
            {
                // Marked handled so that default processing does not also act on the release over
                // a template button.
                handled = true;

                // Normal is restored first; then the automation invoke pattern raises the button's
                // click, so its Click handlers and Command run just as for a click in the client
                // area.
                VisualStateManager.GoToState(buttonUnderMouse, "Normal", true);
                (new ButtonAutomationPeer(buttonUnderMouse).GetPattern(PatternInterface.Invoke) as IInvokeProvider)?.Invoke();
            }

            return IntPtr.Zero;
        }

        private IntPtr OnMessage_WM_NCLBUTTONDOWN(IntPtr lParam, ref bool handled)
        {
            var screenPoint = ScreenPointFromParam(lParam);
            var buttonUnderMouse = TryGetWindowButtonAtScreenPoint(screenPoint);

            if (buttonUnderMouse != null)
            {
                // set the default handler, because neither the pressing of the NonClient button nor its state
                // will be forwarded in WPF
                // WPF will handle the MouseUp by itself
                handled = true;

                // A disabled close button is still handled, but it gets no Pressed state, which
                // matches the hover and click rules.
                if(!(buttonUnderMouse.Name == "PART_closeButton" && !IsCloseEnabled))
                {
                    VisualStateManager.GoToState(buttonUnderMouse, "Pressed", true);
                }
            }

            return IntPtr.Zero;
        }

        private Point ScreenPointFromParam(IntPtr param)
        {
            // Both halves are cast to short so that coordinates left of or above the primary
            // screen stay negative: 0xFFF60064 gives x 100 and y -10.
            int lo = (short)(param.ToInt64() & 0xFFFF);
            int hi = (short)((param.ToInt64() >> 16) & 0xFFFF);
            return new Point(lo, hi);
        }

        private Button TryGetWindowButtonAtScreenPoint(Point screenPoint)
        {
            // Screen pixels are converted into this window's coordinates, the space that the
            // visual hit test and the edge checks use.
            var windowPoint = this.PointFromScreen(screenPoint);
            var hitObject = GetHitObject(windowPoint);
            if (hitObject == null)
            {
                return null;
            }

            // Any HT result other than MINBUTTON, MAXBUTTON and CLOSE, including the resize edges,
            // gives null.
            if (hitObject.Value.HT != HT.MINBUTTON &&
                hitObject.Value.HT != HT.MAXBUTTON &&
                hitObject.Value.HT != HT.CLOSE)
            {
                return null;
            }

            var dependencyObject = hitObject?.DependencyObject;
            Button result = null;

            // Walks up from the hit visual, which may be an element inside the button's template,
            // to the nearest Button ancestor; if there is none, the result is null.
            while (result == null && dependencyObject != null)
            {
                result = dependencyObject as Button;
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }

            return result;
        }
        /// <summary>
        /// Pairs the visual that was hit with the HT value chosen for it.
        /// </summary>
        private struct HitObject
        {
            public DependencyObject DependencyObject;
            public HT HT;
        }

        private HitObject? GetHitObject(Point windowPoint)
        {
            HitObject? result = null;

            // Visuals are reported topmost first, and the filter prunes any element with
            // IsHitTestVisible false together with its whole subtree.
            VisualTreeHelper.HitTest(this,
                target => (target as FrameworkElement)?.IsHitTestVisible == false
                    ? HitTestFilterBehavior.ContinueSkipSelfAndChildren
                    : HitTestFilterBehavior.Continue,
                hitTestResult =>
                {
                    var dependencyObject = hitTestResult?.VisualHit;
                    // Resize edges win because they depend only on the point; next comes a value
                    // from HitTest.GetResult, and last, focusable or tab-stop elements map to
                    // HT.CLIENT.
                    var ht = HitTestFromResizingEdge(windowPoint) ??
                             HitTestFromResult(dependencyObject) ??
                             HitTestFromAttributes(dependencyObject);

                    if (ht != null)
                    {
                        result = new HitObject()
                        {
                            DependencyObject = hitTestResult.VisualHit,
                            HT = ht.Value
                        };
                    }

                    // The first visual that yields a value stops the walk; visuals without one are
                    // skipped and the next one below is tried, so result stays null if none
                    // qualify.
                    return result == null
                        ? HitTestResultBehavior.Continue
                        : HitTestResultBehavior.Stop;
                },
                new PointHitTestParameters(windowPoint));

            return result;
        }

        private IntPtr OnMessage_WM_NCHITEST(IntPtr lParam, ref bool handled)
        {
            var screenPoint = ScreenPointFromParam(lParam);
            var windowPoint = this.PointFromScreen(screenPoint);

            var hitObject = GetHitObject(windowPoint);
            // When there is a result, handled is set and the HT value, cast to int, becomes the
            // message result; without one, default hit testing applies.
            if (hitObject != null)
            {
                handled = true;
                return (IntPtr)(int)hitObject.Value.HT;
            }

            return IntPtr.Zero;
        }

        private HT? HitTestFromResizingEdge(Point windowPoint)
        {
            // Edges apply only with CanResize; CanResizeWithGrip, CanMinimize and NoResize get no
            // edge results here.
            if (ResizeMode == ResizeMode.CanResize)
            {
                // Identify borders
                Thickness resizingBorderThickness = SystemParameters.WindowResizeBorderThickness;

                // Corners are tested before single edges, so a point inside two strips gets the
                // corner: with a border of 4 and ActualWidth 800, X 798 and Y 2 give TOPRIGHT, not
                // RIGHT or TOP.
                if (windowPoint.X < resizingBorderThickness.Left && windowPoint.Y < resizingBorderThickness.Top)
                {
                    return HT.TOPLEFT;
                }
                else if (windowPoint.X >= ActualWidth - resizingBorderThickness.Right &&
                            windowPoint.Y < resizingBorderThickness.Top)
                {
                    return HT.TOPRIGHT;
                }
                else if (windowPoint.X >= ActualWidth - resizingBorderThickness.Right &&
                            windowPoint.Y >= ActualHeight - resizingBorderThickness.Bottom)
                {
                    return HT.BOTTOMRIGHT;
                }
                else if (windowPoint.X < resizingBorderThickness.Left &&
                            windowPoint.Y >= ActualHeight - resizingBorderThickness.Bottom)
                {
                    return HT.BOTTOMLEFT;
                }
                else if (windowPoint.X < resizingBorderThickness.Left)
                {
                    return HT.LEFT;
                }
                else if (windowPoint.Y < resizingBorderThickness.Top)
                {
                    return HT.TOP;
                }
                else if (windowPoint.X >= ActualWidth - resizingBorderThickness.Right)
                {
                    return HT.RIGHT;
                }
                else if (windowPoint.Y >= ActualHeight - resizingBorderThickness.Bottom)
                {
                    return HT.BOTTOM;
                }
            }

            return null;
        }

        private HT? HitTestFromResult(DependencyObject dependencyObject)
        {
            HT? result = HitTest.GetResult(dependencyObject);
            if (result != null)
                return result;

            return null;
        }

        private HT? HitTestFromAttributes(DependencyObject dependencyObject)
        {
            // Focusable elements and tab stops get HT.CLIENT even without a value from
            // HitTest.GetResult.
            if ((dependencyObject as UIElement)?.Focusable == true)
                return HT.CLIENT;

            if ((dependencyObject as Control)?.IsTabStop == true)
                return HT.CLIENT;

            return null;
        }

        private void InitializeRibbonOverlay()
        {
            // The template must contain elements named ribbonOverlay and ribbonContent; if
            // ribbonContent is missing, the subscription below throws.
            _ribbonOverlay = (FrameworkElement)GetTemplateChild("ribbonOverlay");
            _ribbonContent = (FrameworkElement)GetTemplateChild("ribbonContent");
            // The overlay's width and offset derive from the content's actual size, so the layout
            // is redone on each content size change.
            _ribbonContent.SizeChanged += (sender, e) => LayoutRibbonOverlay();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The ribbon is set up only if RibbonText is non-null when the template is applied;
            // setting it later does not run this setup.
            if (RibbonText != null)
            {
                InitializeRibbonOverlay();
            }
        }

        private void LayoutRibbonOverlay()
        {
            var contentWidth = _ribbonContent.ActualWidth;
            var contentHeight = _ribbonContent.ActualHeight;

            // The width is the content width plus twice its height: content of 100 by 20 gives
            // 140.
            var overlayWidth = contentHeight + contentWidth + contentHeight;
            _ribbonOverlay.Width = overlayWidth;
            // The rotation below turns the overlay about its bottom-left corner.
            _ribbonOverlay.RenderTransformOrigin = new Point(0, 1);

            TransformGroup result = new TransformGroup();
            result.Children.Add(new RotateTransform(-45));
            // The downward shift is w/√2 + h√2 − h; for content of 100 by 20 that is 70.71 + 28.28
            // − 20 ≈ 78.99.
            result.Children.Add(new TranslateTransform(
                0,
                //calc -> (Math.Sin(Math.PI*0.25)= 1/Math.Sqrt(2)= sin/cos 45degree)
                (contentWidth * (1 / Math.Sqrt(2)))
                + (contentHeight * Math.Sqrt(2)) - contentHeight));
            _ribbonOverlay.RenderTransform = result;
        }

        public string RibbonText
        {
            get => (string)GetValue(RibbonTextProperty);
            set => SetValue(RibbonTextProperty, value);
        }

        private static void RibbonTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        public bool CloseWithEsc
        {
            get => (bool)GetValue(CloseWithEscProperty);
            set => SetValue(CloseWithEscProperty, value);
        }

        public bool HeightCanShrink
        {
            get => (bool)GetValue(HeightCanShrinkProperty);
            set => SetValue(HeightCanShrinkProperty, value);
        }

        public bool KeepCentered
        {
            get => (bool)GetValue(KeepCenteredProperty);
            set => SetValue(KeepCenteredProperty, value);
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            // Marks the end of startup layout; from now on OnLocationChanged treats moves as user
            // moves.
            _contentRendered = true;
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            // Moves before the first render, such as startup placement, and moves made by the
            // centering code are ignored.
            if (_contentRendered && !_locationChangingInternally)
            {
                _locationChangedByUser = true;
            }
        }
        /// <summary>
        /// Defaults to true; the callback mirrors each change onto the close item of the system
        /// menu.
        /// </summary>
        public static readonly DependencyProperty IsCloseEnabledProperty = DependencyProperty.Register(
            "IsCloseEnabled", typeof(bool), typeof(CustomWindow),
            new PropertyMetadata(true, OnIsCloseEnabledChanged));

        public bool IsCloseEnabled
        {
            get => (bool)GetValue(IsCloseEnabledProperty);
            set => SetValue(IsCloseEnabledProperty, value);
        }

        private static void OnIsCloseEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only on CustomWindow, so d is always a window here and
            // the cast to Visual holds.
            var hwnd = (HwndSource)PresentationSource.FromVisual((Visual)d);
            // Until the window handle exists, a change only updates the property and the menu is
            // not touched.
            if (hwnd != null && hwnd.Handle != IntPtr.Zero)
            {
                IntPtr hMenu = NativeMethods.GetSystemMenu(hwnd.Handle, false);
                NativeMethods.EnableMenuItem(hMenu, NativeMethods.SC_CLOSE, (uint)(((bool)e.NewValue == true) ? 0 : 3));
            }
        }
    }
}
