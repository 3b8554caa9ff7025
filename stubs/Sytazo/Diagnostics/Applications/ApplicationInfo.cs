// Stand-in for Sytazo.Diagnostics.Applications: the namespace is imported; nothing of it is called.
namespace Sytazo.Diagnostics.Applications
{
    internal static class ApplicationInfo
    {
    }
}
