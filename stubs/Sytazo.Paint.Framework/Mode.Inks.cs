// Stand-in for Sytazo.Paint.Framework.Mode (the maker's whiteboard framework): the members the ink
// modes use.
namespace Sytazo.Paint.Framework
{
    public abstract partial class Mode
    {
        private readonly System.Collections.Generic.List<int> _devices = new();

        public bool IsOn => IsSwitchedOn;

        /// <summary>
        /// The hit testing of the board this mode is on.
        /// </summary>
        public HitTestController HitTestController { get; internal set; } = new HitTestController();

        /// <summary>
        /// The devices down on the mode now.
        /// </summary>
        protected int GetDeviceCount() => _devices.Count;

        /// <summary>
        /// The first device still down, or -1.
        /// </summary>
        protected int GetMainDeviceId() => _devices.Count > 0 ? _devices[0] : -1;
    }
}
