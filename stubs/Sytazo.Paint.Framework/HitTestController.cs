// Stand-in for Sytazo.Paint.Framework.HitTestController (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Whether elements under a mode's input are hit-tested.
    /// </summary>
    public class HitTestController
    {
        public bool IsEnabled { get; private set; } = true;

        public void Disable() => IsEnabled = false;

        public void Restore() => IsEnabled = true;
    }
}
