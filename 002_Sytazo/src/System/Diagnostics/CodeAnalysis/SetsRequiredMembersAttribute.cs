namespace System.Diagnostics.CodeAnalysis;

/// <summary>
/// Indicates that the specified method will set the values of all fields and auto-implemented properties that are marked with the 
/// <see cref="Runtime.CompilerServices.RequiredMemberAttribute"/>. If the attribute is applied to a type or assembly, it is
/// treated as though all constructors in the decorated scope are marked with the attribute.
/// </summary>
[AttributeUsage(AttributeTargets.Constructor, AllowMultiple = false, Inherited = false)]
internal sealed class SetsRequiredMembersAttribute : Attribute
{
}
