namespace System.Diagnostics.CodeAnalysis;

/// <summary>Indicates that certain members on a specified <see cref="Type"/> are accessed dynamically,
/// for example through <see cref="System.Reflection"/>.</summary>
/// <remarks>
/// This allows tools to understand which members are being accessed during the execution
/// of a program.
///
/// This attribute is valid on members whose type is <see cref="Type"/>.
/// When this attribute is applied to a location of type <see cref="Type"/>, the assumption is
/// made that the specified <see cref="MemberTypes"/> refers to members of that type.
///
/// This kind of source annotation is required when enabling the trimming incompatible members warnings.
/// </remarks>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.GenericParameter | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue | AttributeTargets.Struct, Inherited = false)]
internal sealed class DynamicallyAccessedMembersAttribute : Attribute
{
    /// <summary>Initializes a new instance of the <see cref="DynamicallyAccessedMembersAttribute"/> class
    /// with the specified member types.</summary>
    /// <param name="memberTypes">The types of members dynamically accessed.</param>
    public DynamicallyAccessedMembersAttribute(DynamicallyAccessedMemberTypes memberTypes)
    {
        // Kept for trimming tools that read the attribute; the runtime does not use it.
        MemberTypes = memberTypes;
    }

    /// <summary>Gets the <see cref="DynamicallyAccessedMemberTypes"/> which specifies the type
    /// of members dynamically accessed.</summary>
    public DynamicallyAccessedMemberTypes MemberTypes { get; }
}

/// <summary>Specifies the types of members that are dynamically accessed.</summary>
/// <remarks>
/// This enumeration has a <see cref="FlagsAttribute"/> attribute that allows a
/// bitwise combination of its member values.
/// </remarks>
[Flags]
public enum DynamicallyAccessedMemberTypes
{
    /// <summary>Specifies no members.</summary>
    None = 0,

    /// <summary>Specifies the default, parameterless public constructor.</summary>
    PublicParameterlessConstructor = 0x0001,

    /// <summary>Specifies all public constructors.</summary>
    PublicConstructors = 0x0002 | PublicParameterlessConstructor,

    /// <summary>Specifies all non-public constructors.</summary>
    NonPublicConstructors = 0x0004,

    /// <summary>Specifies all public methods.</summary>
    PublicMethods = 0x0008,

    /// <summary>Specifies all non-public methods.</summary>
    NonPublicMethods = 0x0010,

    /// <summary>Specifies all public fields.</summary>
    PublicFields = 0x0020,

    /// <summary>Specifies all non-public fields.</summary>
    NonPublicFields = 0x0040,

    /// <summary>Specifies all public nested types.</summary>
    PublicNestedTypes = 0x0080,

    /// <summary>Specifies all non-public nested types.</summary>
    NonPublicNestedTypes = 0x0100,

    /// <summary>Specifies all public properties.</summary>
    PublicProperties = 0x0200,

    /// <summary>Specifies all non-public properties.</summary>
    NonPublicProperties = 0x0400,

    /// <summary>Specifies all public events.</summary>
    PublicEvents = 0x0800,

    /// <summary>Specifies all non-public events.</summary>
    NonPublicEvents = 0x1000,

    /// <summary>Specifies all interfaces implemented by the type.</summary>
    Interfaces = 0x2000,

    /// <summary>Specifies all members.</summary>
    All = ~None
}
