/*
 * Matches the Win32 POINT layout: two 32-bit integers, X then Y.
 */
using System.Runtime.InteropServices;

namespace IXDEFEN.Shell.Native
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct POINT
    {
        public int X;
        public int Y;

        public POINT(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
