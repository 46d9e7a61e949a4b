/*
 * Declares the native entry points used to show task dialogs and to message a running one. The two
 * TaskDialog overloads serve the static Show helpers. TaskDialogIndirect takes a fully prepared
 * configuration and returns three outcomes through out parameters. PostMessage and SendMessage
 * deliver TDM messages to the dialog window.
 */
using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.TaskDialogs.Native
{
    static class NativeMethods
    {
        /// <summary>
        /// Reports the pressed button through an out int. Negative HR values are failure HRESULTs,
        /// which the callers turn into exceptions.
        /// </summary>
        [DllImportAttribute("Comctl32", CharSet = CharSet.Unicode, ExactSpelling = false)]
        public static extern HR TaskDialog(
            [In] IntPtr hWndParent,
            [In] IntPtr hInstance,
            [In, MarshalAs(UnmanagedType.LPWStr)] string pszWindowTitle,
            [In, MarshalAs(UnmanagedType.LPWStr)] string pszMainInstruction,
            [In, MarshalAs(UnmanagedType.LPWStr)] string pszContent,
            TaskDialogCommonButtons dwCommonButtons,
            TaskDialogCommonIcon pszIcon,
            [Out] out int pnButton
            );

        /// <summary>
        /// Same entry point, but the caller passes the address for the button result as a raw
        /// pointer.
        /// </summary>
        [DllImportAttribute("Comctl32", CharSet = CharSet.Unicode, ExactSpelling = false)]
        public static extern HR TaskDialog(
            [In] IntPtr hWndParent,
            [In] IntPtr hInstance,
            [In, MarshalAs(UnmanagedType.LPWStr)] string pszWindowTitle,
            [In, MarshalAs(UnmanagedType.LPWStr)] string pszMainInstruction,
            [In, MarshalAs(UnmanagedType.LPWStr)] string pszContent,
            TaskDialogCommonButtons dwCommonButtons,
            TaskDialogCommonIcon pszIcon,
            [Out] IntPtr pnButton
            );

        /// <summary>
        /// The configuration is passed as a raw pointer, so it must already be laid out in
        /// unmanaged memory. It is not marshalled from TASKDIALOGCONFIG here.
        /// </summary>
        [DllImportAttribute("Comctl32", CharSet = CharSet.Unicode, ExactSpelling = false)]
        public static extern HR TaskDialogIndirect(
            [In] IntPtr pTaskConfig,
            [Out] out int pnButton,
            [Out] out int nRadioButton,
            [Out] out bool pfVerificationFlagChecked
            );

        /// <summary>
        /// Queues the message and returns at once. The bool only says whether it was queued.
        /// </summary>
        [DllImport("User32")]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Sent, not posted: the call returns only after the dialog has handled the message, so the
        /// string marshalled for lParam is still alive while it is read.
        /// </summary>
        [DllImport("User32", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, [MarshalAs(UnmanagedType.LPWStr)] string lParam);
    }
}
