using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.Storage.Native
{
    /// <summary>
    /// Sequential layout of two 8-byte fields, so each range is 16 bytes and a range list is a
    /// plain array of them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct DEVICE_DATA_SET_RANGE
    {
        /// <summary>
        /// Starting offset for the data set range, in bytes.
        /// </summary>
        public long StartingOffset;

        /// <summary>
        /// Length of the data set range, in bytes.
        /// </summary>
        public ulong LengthInBytes;
    }

    /// <summary>
    /// The managed layout is seven 4-byte fields, 28 bytes. The offsets count bytes from the start
    /// of this structure, so the range list lives in the same buffer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct DEVICE_MANAGE_DATA_SET_ATTRIBUTES
    {
        /// <summary>
        /// Size of the structure containing this buffer, in bytes.
        /// </summary>
        public uint Size;

        /// <summary>
        /// Which action this data set management command will execute.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public DeviceDsmAction Action;

        /// <summary>
        /// Directions on how to execute this command.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public DEVICE_DSM_FLAG Flags;
        public uint ParameterBlockOffset;
        public uint ParameterBlockLength;

        /// <summary>
        /// Offset of the data set range list from the start of this structure, in bytes.
        /// </summary>
        public uint DataSetRangesOffset;

        /// <summary>
        /// Length of the data set range list, in bytes.
        /// </summary>
        public uint DataSetRangesLength;
    }

    /// <summary>
    /// ENTIRE_DATA_SET_RANGE asks for the action to cover the whole device rather than the listed
    /// ranges.
    /// </summary>
    [Flags]
    internal enum DEVICE_DSM_FLAG
    {
        ENTIRE_DATA_SET_RANGE = 0x00000001
    }

    internal struct DEVICE_SEEK_PENALTY_DESCRIPTOR
    {
        public uint Version;
        public uint Size;
        /// <summary>
        /// Marshalled as one byte to match the native BOOLEAN; default bool marshalling would take
        /// four bytes and shift the layout.
        /// </summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool IncursSeekPenalty;
    }
}
