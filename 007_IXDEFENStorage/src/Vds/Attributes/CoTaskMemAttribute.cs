using System;

namespace IXDEFEN.Storage.Vds.Attributes
{
    /// <summary>
    /// Marks a native pointer field that holds COM task memory, freed by the struct's Dispose.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class CoTaskMemAttribute : Attribute
    {
    }
}
