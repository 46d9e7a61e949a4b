/*
 * Mirrors the Windows shell's SHFILEINFO structure in sequential layout, so a volume's icon and
 * display strings can be marshalled.
 */
using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.Shell.Native
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    internal struct SHFILEINFO
    {
        public IntPtr hIcon;
        public Int32 iIcon;
        public UInt32 dwAttributes;

        /// <summary>
        /// Each string is marshalled inline as a fixed buffer of 260 or 80 characters.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public String szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public String szTypeName;
    };
}
