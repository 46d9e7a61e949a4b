/*
 * Controls a running task dialog by sending TDM messages to the handle passed into each
 * notification. Each public method packs typed arguments into wParam and lParam. Most of them
 * post, and the element text setters send. NavigatePage also arranges for the native memory of the
 * next page to be released.
 */
using System;
using System.Runtime.InteropServices;
using IXDEFEN.TaskDialogs.Native;

namespace IXDEFEN.TaskDialogs
{
    /// <summary>
    /// Wraps the dialog's window handle and is created anew for each notification. Messages are
    /// posted, so these methods return before the dialog applies the change, and the post results
    /// are ignored. Element texts are sent instead, so their strings outlive the dialog's reading.
    /// </summary>
    public class TaskDialogWindow
    {
        internal TaskDialogWindow(IntPtr hwnd)
        {
            this.Handle = hwnd;
        }

        private bool PostMessage(TDM Msg)
        {
            return this.PostMessage(Msg, IntPtr.Zero, IntPtr.Zero);
        }

        private bool PostMessage(TDM Msg, IntPtr wParam)
        {
            return this.PostMessage(Msg, wParam, IntPtr.Zero);
        }

        private bool PostMessage(TDM Msg, IntPtr wParam, IntPtr lParam)
        {
            return NativeMethods.PostMessage(this.Handle, (uint)Msg, wParam, lParam);
        }

        private IntPtr SendMessage(TDM Msg, TDE wParam, [MarshalAs(UnmanagedType.LPWStr)] string lParam)
        {
            return NativeMethods.SendMessage(this.Handle, (uint)Msg, (IntPtr)(uint)wParam, lParam);
        }

        public IntPtr Handle { get; private set; }

        public void SetProgressRange(short minValue, short maxValue)
        {
            // minValue fills the low 16 bits and maxValue the high 16 bits. For example, a range
            // of 0 to 100 packs to 100 << 16, which is 6553600.
            var range = (maxValue << 16) | minValue;
            this.PostMessage(TDM.SET_PROGRESS_BAR_RANGE, IntPtr.Zero, (IntPtr)range);
        }

        public void SetProgressPosition(short value)
        {
            // The position travels in wParam. Nothing here checks it against the range set
            // earlier.
            this.PostMessage(TDM.SET_PROGRESS_BAR_POS, (IntPtr)value, IntPtr.Zero);
        }

        public void SetMainInstruction(string text)
        {
            this.SendMessage(TDM.SET_ELEMENT_TEXT, TDE.MAIN_INSTRUCTION, text);
        }

        public void SetContentText(string text)
        {
            this.SendMessage(TDM.SET_ELEMENT_TEXT, TDE.CONTENT, text);
        }

        public void ClickButton(TaskDialogButtonID button)
        {
            // The click is posted, so ButtonClicked handlers run after this method has already
            // returned.
            this.PostMessage(TDM.CLICK_BUTTON, (IntPtr)(int)button);
        }

        public void SetMarqueeProgressBar(bool enabled)
        {
            this.PostMessage(TDM.SET_MARQUEE_PROGRESS_BAR, (IntPtr)(enabled ? 1 : 0), IntPtr.Zero);
        }

        public void SetProgressBarMarquee(bool enabled, int speedInMilliseconds = 15)
        {
            // wParam switches the marquee on or off, and lParam carries the animation interval, 15
            // ms by default.
            this.PostMessage(TDM.SET_PROGRESS_BAR_MARQUEE, (IntPtr)(enabled ? 1 : 0), (IntPtr)speedInMilliseconds);
        }

        public void EnableButton(TaskDialogButtonID button, bool enable)
        {
            // wParam names the button and lParam is 1 to enable or 0 to disable it.
            this.PostMessage(TDM.ENABLE_BUTTON, (IntPtr)(int)button, (IntPtr)(enable ? 1 : 0));
        }

        /// <summary>
        /// The post returns before the dialog reads the new page, so the native configuration
        /// cannot be disposed here. It is released when the new page raises Destroyed.
        /// </summary>
        public void NavigatePage(TaskDialog page)
        {
            var pageConfig = new TaskDialogNativeConfig(page);

            page.Destroyed += (sender, e) => pageConfig.Dispose();

            this.PostMessage(TDM.NAVIGATE_PAGE, IntPtr.Zero, pageConfig.Handle);
        }
    }
}
