namespace IXDEFEN.Units
{
    // We do not want documentation
    #pragma warning disable 1591
    internal enum ByteUnit : int
    {
        /// <summary>
        /// Zero and the default value; the fixed units follow from one upward, smallest first.
        /// </summary>
        Auto,
        B,
        KB,
        MB,
        GB,
        TB,
        PB,
        EB
    }
}
