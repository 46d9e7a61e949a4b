/*
 * Turns a Native.CR value into an exception carrying its string form.
 */
using System;
using static IXDEFEN.Devices.Native.CR;

namespace IXDEFEN.Devices
{
    [Serializable]
    public class DevicesException : Exception
    {
        internal DevicesException(Native.CR cr) : base($"{cr}") { }
    }
}
