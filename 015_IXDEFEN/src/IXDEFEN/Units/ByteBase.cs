namespace IXDEFEN.Units
{
    // We do not want documentation
    #pragma warning disable 1591
    internal enum ByteBase : int
    {
        /// <summary>
        /// Listed first so it is zero, which makes it the value of default(ByteBase).
        /// </summary>
        System,
        Decimal,
        Binary
    }
}
