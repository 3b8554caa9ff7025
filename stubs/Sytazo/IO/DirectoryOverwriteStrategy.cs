// Stand-in for Sytazo.IO: what a folder copy does with files that already exist at the target.
namespace Sytazo.IO
{
    public enum DirectoryOverwriteStrategy
    {
        Skip,
        OverwriteIfNewer,
    }
}
