namespace IXDEFEN.Devices.Native
{
    /// <summary>
    /// Modifier bits OR'd into a property type; test with (type &amp; mask), since the base type
    /// stays in lower bits.
    /// </summary>
    internal enum DEVPROP_TYPEMOD
    {
        //
        // NOTE: if the property type has one of these masks applied to it
        //       (PropertyType & DEVPROP_TYPEMOD_MASK), the property value should be treated as
        //       an array or a list, respectively
        //
        ARRAY = (int)0x00001000,    // array of fixed-sized data elements
        /// <summary>
        /// Distinct bit from ARRAY, so a type carries at most one meaningful modifier.
        /// </summary>
        LIST = (int)0x00002000,    // list of variable-sized data elements
    }

}
