// Stand-in for dotnetCampus.ApplicationStartupManager.Attributed: the namespace is imported by the
// compile-time export files; nothing of it is called.
namespace dotnetCampus.ApplicationStartupManager.Attributed
{
    // A namespace without a type does not reach the referencing assemblies.
    internal static class AttributedNamespace
    {
    }
}
