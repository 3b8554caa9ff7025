// Stand-in for Sytazo.Paint.Framework.IModePrepareOperation (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    public interface IModePrepareOperation
    {
        Slide? CurrentSlide { get; set; }
        void OnSwitchOn();

        void OnSwitchOff();
    }
}
