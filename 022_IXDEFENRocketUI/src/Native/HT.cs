namespace IXDEFEN.RocketUI.Native
{
    /// <summary>
    /// Hit-test codes a window returns for WM_NCHITTEST.
    /// </summary>
    public enum HT
    {
        /// <summary>
        /// These are the Windows hit-test values returned as the message result, so they must keep
        /// these numbers.
        /// </summary>
        ERROR = -2,
        TRANSPARENT = -1,
        NOWHERE = 0,
        CLIENT = 1,
        CAPTION = 2,
        SYSMENU = 3,
        GROWBOX = 4,
        MENU = 5,
        HSCROLL = 6,
        VSCROLL = 7,
        MINBUTTON = 8,
        MAXBUTTON = 9,
        LEFT = 10,
        RIGHT = 11,
        TOP = 12,
        TOPLEFT = 13,
        TOPRIGHT = 14,
        BOTTOM = 15,
        BOTTOMLEFT = 16,
        BOTTOMRIGHT = 17,
        BORDER = 18,
        CLOSE = 20,
        HELP = 21,
    }
}
