using System.Diagnostics.CodeAnalysis;

namespace System.Runtime.CompilerServices;

/// <summary>
/// Specifies that a type has required members or that a member is required.
/// </summary>
[AttributeUsage(
    AttributeTargets.Class
    | AttributeTargets.Struct
    | AttributeTargets.Property
    | AttributeTargets.Field,
    AllowMultiple = false,
    Inherited = false)]
internal sealed class RequiredMemberAttribute : Attribute
{
}

/// <summary>
/// Indicates that compiler support for a particular feature is required to use the apis marked with this attribute.
/// </summary>
/// <remarks>
/// This can be used by tooling to represent a feature which isn't externally visible
/// (i.e. an alternate way of interpreting the containing type) which must also be understood.
/// </remarks>
[AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = false)]
internal sealed class CompilerFeatureRequiredAttribute : Attribute
{
    /// <summary>
    /// Feature name the compiler checks against; it equals the string "RefStructs" because nameof
    /// yields the identifier.
    /// </summary>
    public const string RefStructs = nameof(RefStructs);

    /// <summary>
    /// Marker the compiler emits on types with required members so older compilers refuse to
    /// construct them without setting those members.
    /// </summary>
    public const string RequiredMembers = nameof(RequiredMembers);

    /// <summary>
    /// Creates a new instance of the <see cref="CompilerFeatureRequiredAttribute"/> type.
    /// </summary>
    /// <param name="featureName">
    /// The name of the compiler feature.
    /// </param>
    public CompilerFeatureRequiredAttribute(string featureName)
    {
        // Stored as given; no validation, so any string is accepted.
        FeatureName = featureName;
    }

    /// <summary>
    /// The name of the compiler feature.
    /// </summary>
    public string FeatureName { get; }

    /// <summary>
    /// If true, the compiler can choose to allow access to the location where this attribute is applied if it does not understand <see cref="FeatureName"/>.
    /// </summary>
    public bool IsOptional { get; init; }
}
