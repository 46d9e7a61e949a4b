/*
 * Declares the trimming and native-AOT annotation attributes under their standard
 * System.Diagnostics.CodeAnalysis names, so code in this assembly can carry them; the tools match
 * these attributes by full name. Each type only stores its constructor arguments and optional
 * properties.
 */
namespace System.Diagnostics.CodeAnalysis;

/// <summary>
/// Marks members that need runtime code generation; Message and the optional Url describe the
/// requirement.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Method, Inherited = false)]
sealed class RequiresDynamicCodeAttribute : Attribute
{
    public RequiresDynamicCodeAttribute(string message)
    {
        Message = message;
    }

    public string Message { get; }
    public string? Url { get; set; }
}

/// <summary>
/// Marks members that may reach code a trimmer could remove.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Method, Inherited = false)]
sealed class RequiresUnreferencedCodeAttribute : Attribute
{
    public RequiresUnreferencedCodeAttribute(string message)
    {
        Message = message;
    }
    public string Message { get; }

    public string? Url { get; set; }
}

/// <summary>
/// Suppresses one analyzer warning identified by Category and CheckId; AllowMultiple lets several
/// suppressions stack on one target.
/// </summary>
[AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
sealed class UnconditionalSuppressMessageAttribute : Attribute
{
    public UnconditionalSuppressMessageAttribute(string category, string checkId)
    {
        Category = category;
        CheckId = checkId;
    }

    public string Category { get; }
    public string CheckId { get; }

    public string? Scope { get; set; }
    public string? Target { get; set; }
    public string? MessageId { get; set; }
    public string? Justification { get; set; }
}

/// <summary>
/// Asks the trimmer to keep extra members, named by signature or by member kinds, on a type given
/// directly or by type and assembly names.
/// </summary>
[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
sealed class DynamicDependencyAttribute : Attribute
{
    public DynamicDependencyAttribute(string memberSignature)
    {
        MemberSignature = memberSignature;
    }

    public DynamicDependencyAttribute(string memberSignature, Type type)
    {
        MemberSignature = memberSignature;
        Type = type;
    }

    public DynamicDependencyAttribute(string memberSignature, string typeName, string assemblyName)
    {
        MemberSignature = memberSignature;
        TypeName = typeName;
        AssemblyName = assemblyName;
    }

    /// <summary>
    /// Only this and the next constructor set MemberTypes; the others leave it at its default.
    /// </summary>
    public DynamicDependencyAttribute(DynamicallyAccessedMemberTypes memberTypes, Type type)
    {
        MemberTypes = memberTypes;
        Type = type;
    }

    public DynamicDependencyAttribute(DynamicallyAccessedMemberTypes memberTypes, string typeName, string assemblyName)
    {
        MemberTypes = memberTypes;
        TypeName = typeName;
        AssemblyName = assemblyName;
    }

    public string? MemberSignature { get; }
    public DynamicallyAccessedMemberTypes MemberTypes { get; }
    public Type? Type { get; }
    public string? TypeName { get; }
    public string? AssemblyName { get; }
    public string? Condition { get; set; }
}
