/*
 * Managed mirror of the native task dialog configuration and button entry layouts. String fields
 * marshal as UTF-16 pointers. IntPtr fields must already point at unmanaged memory.
 */
using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.TaskDialogs.Native
{
    /// <summary>
    /// Pack = 4 and sequential order must match the native layout. TaskDialog sets cbSize from
    /// Marshal.SizeOf, so the size follows pointer width.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 4)]
    internal struct TASKDIALOGCONFIG
    {
        public uint cbSize;
        public IntPtr hwndParent;
        public IntPtr hInstance;
        public TDF dwFlags;
        public TaskDialogCommonButtons dwCommonButtons;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszWindowTitle;
        /// <summary>
        /// TaskDialog stores either an icon handle or a TaskDialogCommonIcon ID here. The
        /// USE_HICON_MAIN flag decides which one it is.
        /// </summary>
        public IntPtr hMainIcon;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszMainInstruction;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszContent;
        public int cButtons;
        /// <summary>
        /// Because this is an IntPtr, the button array is not marshalled automatically. It has to
        /// exist in unmanaged memory already, with its length in cButtons.
        /// </summary>
        public IntPtr pButtons;
        public int nDefaultButton;
        public int cRadioButtons;
        public IntPtr pRadioButtons;
        public int nDefaultRadioButton;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszVerificationText;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszExpandedInformation;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszExpandedControlText;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszCollapsedControlText;
        /// <summary>
        /// Always holds a common icon ID here, because FooterIcon never sets a handle flag.
        /// </summary>
        public IntPtr hFooterIcon;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszFooter;
        /// <summary>
        /// Marshalled as a function pointer. TaskDialog also keeps the delegate in a field so the
        /// target stays reachable while native code can call it.
        /// </summary>
        public TaskDialogCallbackProc pfCallback;
        public IntPtr lpCallbackData;
        public uint cxWidth;

        /// <summary>
        /// TaskDialog returns S_FALSE from this callback to cancel a button click or to reset the
        /// timer. It returns S_OK otherwise.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate HR TaskDialogCallbackProc(IntPtr hwnd, TDN uNotification, IntPtr wParam, IntPtr lParam, IntPtr dwRefData);
    }

    /// <summary>
    /// One entry per custom or radio button. nButtonID is a native int.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 4)]
    internal struct TASKDIALOG_BUTTON
    {
        public int nButtonID;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszButtonText;
    }
}
