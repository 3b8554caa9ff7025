// Stand-in for Sytazo.Paint.Framework.DebuggingProperties (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public static class DebuggingProperties
    {
    #if DEBUG
        public static bool IsDebug { get; set; } = true;
    #else
        public static bool IsDebug { get; set; }
    #endif
    }
}
