/*
 * Collects task dialog settings in a TASKDIALOGCONFIG struct, shows the dialog modally, and turns
 * native notifications into .NET events. Properties write straight into the held struct, and
 * boolean or style properties map onto TDF bits through HasFlag and SetFlag. The instance Show
 * picks a parent window, builds native memory from this instance with TaskDialogNativeConfig, and
 * blocks in TaskDialogIndirect. During that call the native side calls Callback, which wraps the
 * dialog handle for handlers and turns their choices into S_FALSE. The static Show overloads skip
 * the struct and call the simpler native TaskDialog function.
 */
using IXDEFEN.TaskDialogs.Native;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;

namespace IXDEFEN.TaskDialogs
{
    public sealed class TaskDialog
    {
        /// <summary>
        /// Kept for the instance's lifetime so the delegate behind pfCallback cannot be collected
        /// while the dialog might still call it.
        /// </summary>
        private TASKDIALOGCONFIG.TaskDialogCallbackProc _callbackDelegate;
        /// <summary>
        /// A mutable struct held by value. Properties change this field in place, while GetConfig
        /// hands out copies.
        /// </summary>
        private TASKDIALOGCONFIG _taskDialogConfig;

        public TaskDialog()
        {
            _callbackDelegate = new TASKDIALOGCONFIG.TaskDialogCallbackProc(Callback);

            _taskDialogConfig = new TASKDIALOGCONFIG();
            // cbSize is computed from the marshalled layout, so it is right for both 32-bit and
            // 64-bit processes.
            _taskDialogConfig.cbSize = (uint)Marshal.SizeOf(typeof(TASKDIALOGCONFIG));
            _taskDialogConfig.pfCallback = _callbackDelegate;

            CustomButtons = new List<TaskDialogCustomButton>();
            RadioButtons = new List<TaskDialogCustomButton>();
        }

        /// <summary>
        /// Returns a copy of the struct. Changes made to the copy do not reach this instance.
        /// </summary>
        internal TASKDIALOGCONFIG GetConfig()
        {
            return _taskDialogConfig;
        }

        /// <summary>
        /// Appends without checking for duplicate IDs and returns this, so calls can be chained.
        /// </summary>
        public TaskDialog AddCustomButton(string text, TaskDialogButtonID id)
        {
            CustomButtons.Add(new TaskDialogCustomButton() { Text = text, ID = id });

            return this;
        }

        /// <summary>
        /// The short overloads chain down to the four-argument form, filling null for missing texts
        /// and Ok as the only button. They discard the result.
        /// </summary>
        public static void Show(string content)
        {
            TaskDialog.Show(content, null);
        }

        public static void Show(string content, string windowTitle)
        {
            TaskDialog.Show(content, null, windowTitle);
        }

        public static void Show(string content, string mainInstruction, string windowTitle)
        {
            TaskDialog.Show(content, mainInstruction, windowTitle, TaskDialogCommonButtons.Ok);
        }

        /// <summary>
        /// Unlike the icon overloads, this one passes a zero parent directly and does not look up a
        /// WPF window.
        /// </summary>
        public static TaskDialogButtonID Show(string content, string mainInstruction, string windowTitle, TaskDialogCommonButtons commonButtons)
        {
            int buttonResult;

            HR result = NativeMethods.TaskDialog(IntPtr.Zero, IntPtr.Zero, windowTitle, mainInstruction, content,
                commonButtons, TaskDialogCommonIcon.None, out buttonResult);

            // HRESULT failures are negative, so any value below S_OK becomes the matching
            // exception.
            if (result < HR.S_OK)
            {
                throw Marshal.GetExceptionForHR((int)result);
            }

            // Button IDs differ from the flag values in TaskDialogCommonButtons. For example,
            // Cancel is requested as flag 8 but reported as ID 2.
            return (TaskDialogButtonID)buttonResult;
        }

        public static TaskDialogButtonID Show(string content, string mainInstruction, string windowTitle, TaskDialogCommonButtons commonButtons, TaskDialogCommonIcon icon)
        {
            return TaskDialog.Show(IntPtr.Zero, content, mainInstruction, windowTitle, commonButtons, icon);
        }

        public static TaskDialogButtonID Show(System.IntPtr windowHandle, string content, string mainInstruction, string windowTitle, TaskDialogCommonButtons commonButtons, TaskDialogCommonIcon icon)
        {
            // A zero handle is replaced by the application's last window that has content, when
            // one can be found.
            windowHandle = GetParentWindowHandle(windowHandle);
            int buttonResult;

            HR result = NativeMethods.TaskDialog(windowHandle, IntPtr.Zero, windowTitle, mainInstruction, content,
                commonButtons, icon, out buttonResult);

            if (result < HR.S_OK)
            {
                throw Marshal.GetExceptionForHR((int)result);
            }

            return (TaskDialogButtonID)buttonResult;
        }

        private bool HasFlag(TDF flag)
        {
            // Enum.HasFlag is true only when every bit of flag is set.
            return _taskDialogConfig.dwFlags.HasFlag(flag);
        }

        /// <summary>
        /// Sets or clears only the bits of flag and leaves every other flag untouched.
        /// </summary>
        private void SetFlag(TDF flag, bool value)
        {
            if (value)
            {
                _taskDialogConfig.dwFlags |= flag;
            }
            else
            {
                _taskDialogConfig.dwFlags &= ~flag;
            }
        }

        /// <summary>
        /// Text properties pass through to the struct unchanged. A null value marshals as a null
        /// pointer.
        /// </summary>
        public string MainInstruction
        {
            get { return _taskDialogConfig.pszMainInstruction; }
            set { _taskDialogConfig.pszMainInstruction = value; }
        }

        public string WindowTitle
        {
            get { return _taskDialogConfig.pszWindowTitle; }
            set { _taskDialogConfig.pszWindowTitle = value; }
        }

        public string Content
        {
            get { return _taskDialogConfig.pszContent; }
            set { _taskDialogConfig.pszContent = value; }
        }

        public string FooterContent
        {
            get { return _taskDialogConfig.pszFooter; }
            set { _taskDialogConfig.pszFooter = value; }
        }

        public string ExpandedContent
        {
            get { return _taskDialogConfig.pszExpandedInformation; }
            set { _taskDialogConfig.pszExpandedInformation = value; }
        }

        public string ExpanderExpandedLabel
        {
            get { return _taskDialogConfig.pszExpandedControlText; }
            set { _taskDialogConfig.pszExpandedControlText = value; }
        }

        public string ExpanderCollapsedLabel
        {
            get { return _taskDialogConfig.pszCollapsedControlText; }
            set { _taskDialogConfig.pszCollapsedControlText = value; }
        }

        public string VerificationText
        {
            get { return _taskDialogConfig.pszVerificationText; }
            set { _taskDialogConfig.pszVerificationText = value; }
        }

        public bool ExpanderInitiallyExpanded
        {
            get { return HasFlag(TDF.EXPANDED_BY_DEFAULT); }
            set { SetFlag(TDF.EXPANDED_BY_DEFAULT, value); }
        }

        public bool VerificationInitiallyChecked
        {
            get { return HasFlag(TDF.VERIFICATION_FLAG_CHECKED); }
            set { SetFlag(TDF.VERIFICATION_FLAG_CHECKED, value); }
        }

        public TaskDialogCommonButtons CommonButtons
        {
            get { return _taskDialogConfig.dwCommonButtons; }
            set { _taskDialogConfig.dwCommonButtons = value; }
        }

        /// <summary>
        /// Setting a handle switches the main icon to handle mode. The getter returns the raw field
        /// whichever mode is active.
        /// </summary>
        public IntPtr MainIconCustom
        {
            get
            {
                return _taskDialogConfig.hMainIcon;
            }
            set
            {
                _taskDialogConfig.hMainIcon = value;
                SetFlag(TDF.USE_HICON_MAIN, true);
            }
        }

        /// <summary>
        /// The setter stores the icon ID as a pointer-sized number and clears USE_HICON_MAIN. For
        /// example, Warning is stored as 0xFFFF.
        /// </summary>
        public TaskDialogCommonIcon MainIcon
        {
            get { return (TaskDialogCommonIcon)(int)_taskDialogConfig.hMainIcon; }
            set
            {
                _taskDialogConfig.hMainIcon = new IntPtr((int)value);
                SetFlag(TDF.USE_HICON_MAIN, false);
            }
        }

        /// <summary>
        /// No flag is involved, so the footer field is always treated as an ID.
        /// </summary>
        public TaskDialogCommonIcon FooterIcon
        {
            get { return (TaskDialogCommonIcon)(int)_taskDialogConfig.hFooterIcon; }
            set { _taskDialogConfig.hFooterIcon = new IntPtr((int)value); }
        }

        public bool CanBeCancelled
        {
            get { return HasFlag(TDF.ALLOW_DIALOG_CANCELLATION); }
            set { SetFlag(TDF.ALLOW_DIALOG_CANCELLATION, value); }
        }

        /// <summary>
        /// The getter reports Marquee only when SHOW_PROGRESS_BAR is also set. The setter always
        /// writes both bits together.
        /// </summary>
        public TaskDialogProgressBarStyle ProgressBarStyle
        {
            get
            {
                if (!this.HasFlag(TDF.SHOW_PROGRESS_BAR))
                {
                    return TaskDialogProgressBarStyle.None;
                }

                if (this.HasFlag(TDF.SHOW_MARQUEE_PROGRESS_BAR))
                {
                    return TaskDialogProgressBarStyle.Marquee;
                }
                else
                {
                    return TaskDialogProgressBarStyle.Standard;
                }
            }
            set
            {
                switch (value)
                {
                    case TaskDialogProgressBarStyle.None:
                        this.SetFlag(TDF.SHOW_PROGRESS_BAR, false);
                        this.SetFlag(TDF.SHOW_MARQUEE_PROGRESS_BAR, false);
                        break;

                    case TaskDialogProgressBarStyle.Standard:
                        this.SetFlag(TDF.SHOW_PROGRESS_BAR, true);
                        this.SetFlag(TDF.SHOW_MARQUEE_PROGRESS_BAR, false);
                        break;

                    case TaskDialogProgressBarStyle.Marquee:
                        this.SetFlag(TDF.SHOW_PROGRESS_BAR, true);
                        this.SetFlag(TDF.SHOW_MARQUEE_PROGRESS_BAR, true);
                        break;

                    // Values outside the three defined styles, such as
                    // (TaskDialogProgressBarStyle)5, throw here.
                    default:
                        throw new ArgumentException();
                }
            }
        }

        public bool CanBeMinimized
        {
            get { return HasFlag(TDF.CAN_BE_MINIMIZED); }
            set { SetFlag(TDF.CAN_BE_MINIMIZED, value); }
        }

        public bool ContentSupportsHyperlinks
        {
            get { return HasFlag(TDF.ENABLE_HYPERLINKS); }
            set { SetFlag(TDF.ENABLE_HYPERLINKS, value); }
        }

        public bool ShowExpandedContentInFooter
        {
            get { return HasFlag(TDF.EXPAND_FOOTER_AREA); }
            set { SetFlag(TDF.EXPAND_FOOTER_AREA, value); }
        }

        public bool TimeElapsedEnabled
        {
            get { return HasFlag(TDF.CALLBACK_TIMER); }
            set { SetFlag(TDF.CALLBACK_TIMER, value); }
        }

        /// <summary>
        /// Stored as an int. It stays 0 until set, and 0 is not a defined TaskDialogButtonID.
        /// </summary>
        public TaskDialogButtonID DefaultButtonID
        {
            get { return (TaskDialogButtonID)_taskDialogConfig.nDefaultButton; }
            set { _taskDialogConfig.nDefaultButton = (int)value; }
        }

        /// <summary>
        /// The getter checks the no-icon flag first, so it wins if both bits are ever set. The
        /// setter leaves at most one of the two bits on.
        /// </summary>
        public TaskDialogCustomButtonStyle CustomButtonStyle
        {
            get
            {
                if (HasFlag(TDF.USE_COMMAND_LINKS_NO_ICON))
                {
                    return TaskDialogCustomButtonStyle.PlainCommandLink;
                }

                if (HasFlag(TDF.USE_COMMAND_LINKS))
                {
                    return TaskDialogCustomButtonStyle.CommandLink;
                }

                return TaskDialogCustomButtonStyle.Button;
            }
            set
            {
                switch (value)
                {
                    case TaskDialogCustomButtonStyle.CommandLink:
                        this.SetFlag(TDF.USE_COMMAND_LINKS, true);
                        this.SetFlag(TDF.USE_COMMAND_LINKS_NO_ICON, false);
                        break;

                    case TaskDialogCustomButtonStyle.PlainCommandLink:
                        this.SetFlag(TDF.USE_COMMAND_LINKS, false);
                        this.SetFlag(TDF.USE_COMMAND_LINKS_NO_ICON, true);
                        break;

                    // Undefined values fall through to plain buttons and clear both link bits,
                    // unlike ProgressBarStyle, which throws.
                    default:
                        this.SetFlag(TDF.USE_COMMAND_LINKS, false);
                        this.SetFlag(TDF.USE_COMMAND_LINKS_NO_ICON, false);
                        break;
                }
            }
        }

        /// <summary>
        /// Settable, so callers can replace the list that the constructor created.
        /// </summary>
        public IList<TaskDialogCustomButton> CustomButtons { get; set; }

        public IList<TaskDialogCustomButton> RadioButtons { get; set; }

        /// <summary>
        /// Every event is raised from Callback while Show is still blocked in TaskDialogIndirect.
        /// The sender is a TaskDialogWindow for the live dialog.
        /// </summary>
        public event EventHandler Created;

        public event EventHandler<TaskDialogHyperlinkEventArgs> HyperlinkClicked;

        public event EventHandler DialogConstructed;

        public event EventHandler HelpClicked;

        /// <summary>
        /// Raised for TIMER notifications, which the CALLBACK_TIMER flag behind TimeElapsedEnabled
        /// turns on.
        /// </summary>
        public event EventHandler<TaskDialogTimeElapsedEventArgs> TimeElapsed;

        public event EventHandler Destroyed;

        /// <summary>
        /// A handler that sets Cancelled makes Callback return S_FALSE for that click.
        /// </summary>
        public event EventHandler<TaskDialogButtonClickedEventArgs> ButtonClicked;

        public TaskDialogResult Show()
        {
            return Show(IntPtr.Zero);
        }

        /// <summary>
        /// An explicit handle always wins. Without a WPF Application the result is zero. The window
        /// search runs only on the application's dispatcher thread, because Application.Windows may
        /// be read only there; other threads get zero. EnsureHandle creates the HWND if the chosen
        /// window does not have one yet.
        /// </summary>
        private static nint GetParentWindowHandle(nint parentWindowHandle)
        {
            if (parentWindowHandle != IntPtr.Zero)
            {
                return parentWindowHandle;
            }

            if (Application.Current == null)
            {
                return IntPtr.Zero;
            }

            var window = Application.Current.Dispatcher.Equals(Dispatcher.CurrentDispatcher)
                ? Application.Current?.Windows.Cast<Window>()
                    .LastOrDefault(window => window.HasContent)
                : null;

            if (window == null)
            {
                return IntPtr.Zero;
            }

            var windowInteropHelper = new WindowInteropHelper(window);
            return windowInteropHelper.EnsureHandle();
        }

        public TaskDialogResult Show(nint parentWindowHandle)
        {
            // The parent is written into the struct before the native copy is built, so it is
            // fixed at show time for each call.
            _taskDialogConfig.hwndParent = GetParentWindowHandle(parentWindowHandle);

            // Disposal releases the native configuration after the modal call returns, including
            // when the HR check throws.
            using (var taskDialogNativeConfig = new TaskDialogNativeConfig(this))
            {
                int pnButton;
                int pnRadioButton;
                bool pfVerificationFlagClicked;

                // Blocks until the dialog closes. Callback is re-entered from inside this call for
                // every notification.
                HR result = NativeMethods.TaskDialogIndirect(taskDialogNativeConfig.Handle, out pnButton, out pnRadioButton, out pfVerificationFlagClicked);

                if (result < HR.S_OK)
                {
                    throw Marshal.GetExceptionForHR((int)result);
                }

                // The out integers are cast without any range check. For example, a click on a
                // custom button with ID 101 yields Custom1.
                return new TaskDialogResult()
                {
                    ButtonResult = (TaskDialogButtonID)pnButton,
                    RadioButtonResult = (TaskDialogButtonID)pnRadioButton,
                    VerificationFlagChecked = pfVerificationFlagClicked,
                };
            }
        }

        /// <summary>
        /// Each notification gets a new TaskDialogWindow around hwnd. Notifications without a case
        /// here return S_OK.
        /// </summary>
        private HR Callback(IntPtr hwnd, TDN notification, IntPtr wParam, IntPtr lParam, IntPtr dwRefData)
        {
            switch (notification)
            {
                case TDN.CREATED:
                    Created?.Invoke(new TaskDialogWindow(hwnd), new EventArgs());
                    break;

                case TDN.HYPERLINK_CLICKED:
                    // lParam points at a native UTF-16 string that is copied into a managed string
                    // before the handler runs.
                    HyperlinkClicked?.Invoke(new TaskDialogWindow(hwnd), new TaskDialogHyperlinkEventArgs(Marshal.PtrToStringUni(lParam)));
                    break;

                case TDN.TIMER:
                    return OnTimerNotification(hwnd, wParam);

                case TDN.DIALOG_CONSTRUCTED:
                    DialogConstructed?.Invoke(new TaskDialogWindow(hwnd), new EventArgs());
                    break;

                case TDN.HELP:
                    HelpClicked?.Invoke(new TaskDialogWindow(hwnd), new EventArgs());
                    break;

                case TDN.DESTROYED:
                    Destroyed?.Invoke(new TaskDialogWindow(hwnd), new EventArgs());
                    break;

                case TDN.BUTTON_CLICKED:
                    // wParam carries the clicked button's ID, for example 101 for Custom1.
                    var args = new TaskDialogButtonClickedEventArgs((TaskDialogButtonID)(int)wParam);

                    ButtonClicked?.Invoke(new TaskDialogWindow(hwnd), args);

                    return args.Cancelled ? HR.S_FALSE : HR.S_OK;
            }

            return HR.S_OK;
        }

        private HR OnTimerNotification(IntPtr hwnd, IntPtr wParam)
        {
            // wParam is a millisecond count. For example, 1500 becomes a TimeSpan of 1.5 seconds.
            var args = new TaskDialogTimeElapsedEventArgs(TimeSpan.FromMilliseconds(wParam.ToInt64()));

            TimeElapsed?.Invoke(new TaskDialogWindow(hwnd), args);

            // S_FALSE asks the dialog to restart the elapsed-time count.
            return args.ResetElapsedTime ? HR.S_FALSE : HR.S_OK;
        }
    }
}
