// Stand-in for Sytazo.Paint.Framework.IModeSwitching (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public interface IModeSwitching
    {
        void OnSwitchingFrom(ModeSwitchingArgs args);

        void OnSwitchingTo(ModeSwitchingArgs args);
    }
}
