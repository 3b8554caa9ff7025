// Stand-in for Sytazo.Paint.Framework.CVTouchInfoProvider (the maker's whiteboard framework): no touch
// frame SDK here.
namespace Sytazo.Paint.Framework
{
    public static class CVTouchInfoProvider
    {
        public static bool HasInitialized { get; set; }

        public static bool? IsCVTouchFrame { get; set; }
    }
}
