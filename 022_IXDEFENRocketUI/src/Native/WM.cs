namespace IXDEFEN.RocketUI.Native
{
    internal enum WM
    {
        NCHITTEST = 0x0084,
        NCMOUSEMOVE = 0x00A0,
        NCLBUTTONDOWN = 0x00A1,
        NCLBUTTONUP = 0x00A2,
        /// <summary>
        /// Sent only after TrackMouseEvent has asked for non-client leave tracking.
        /// </summary>
        NCMOUSELEAVE = 0x02A2,
    }
}
