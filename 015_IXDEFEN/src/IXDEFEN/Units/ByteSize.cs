/*
 * Defines enumerations for expressing byte sizes: a scaling base whose Binary and Decimal values
 * are the multipliers themselves, a rounding direction, and units from bytes to exabytes.
 */
using IXDEFEN.Strings;
using System;

namespace IXDEFEN.Units
{
    public enum ByteSizeBase : int
    {
        /// <summary>
        /// Zero is the only base value that is not itself a multiplier.
        /// </summary>
        System = 0,
        Sys = System,
        Binary = 1024,
        Bin = Binary,
        Decimal = 1000,
        Dec = Decimal
    }

    internal enum ByteSizeRounding : int
    {
        Default = 0,
        Up = 1,
        Down = 2
    }

    public enum ByteSizeUnit : int
    {
        B = 0,   // Byte
        KB = 1,   // Kilobyte
        MB = 2,   // Megabyte
        GB = 3,   // Gigabyte
        TB = 4,   // TeraByte
        PB = 5,   // PetaByte
        EB = 6    // ExaByte
    }

}
