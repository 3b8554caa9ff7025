// Stand-in for Sytazo.Paint.Framework.ModeSwitchingArgs (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public class ModeSwitchingArgs
    {
        public ModeSwitchingArgs(Mode? from, Mode? to)
        {
            From = from;
            To = to;
        }

        public Mode? From { get; }

        public Mode? To { get; }

        /// <summary>
        /// Keeps the selection of the mode switched away from.
        /// </summary>
        public bool SuppressSourceModeUnselect { get; set; }
    }
}
