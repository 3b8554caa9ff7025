// Stand-in for Sytazo.ComponentModel: whether the process runs as a debug build.
namespace Sytazo.ComponentModel
{
    public static class DebuggingProperties
    {
        public static bool IsDebug { get; set; }
    }
}
