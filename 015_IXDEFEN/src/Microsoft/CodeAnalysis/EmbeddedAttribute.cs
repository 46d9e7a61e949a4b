namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// Indicates that the attributed type is to be embedded in consuming assemblies.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Enum | System.AttributeTargets.Interface | System.AttributeTargets.Delegate, AllowMultiple = false)]
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}
