/*
 * Holds a rectangle's four int edges in declaration order for interop, with width and height
 * derived from the edges.
 */
using System.Runtime.InteropServices;

namespace IXDEFEN.RocketUI.Native
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
        /// <summary>
        /// With left 10 and right 110 this gives 100; it is negative if right lies left of left.
        /// </summary>
        public int width
        {
            get
            {
                return right - left;
            }
        }
        public int height
        {
            get
            {
                return bottom - top;
            }
        }
    }
}
