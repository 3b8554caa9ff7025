// Stand-in for Sytazo.Paint.Framework.ModeSettings (the maker's whiteboard framework): the members the
// ink modes use.
namespace Sytazo.Paint.Framework
{
    public partial class ModeSettings
    {
        /// <summary>
        /// Whether elements under the input get their own interaction while the mode is on.
        /// </summary>
        public bool IsElementInteractionEnabled { get; set; } = true;
    }
}
