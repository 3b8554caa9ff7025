// Stand-in for Sytazo.Mcu: how far a device was recognized.
namespace Sytazo.Mcu
{
    public enum SuccessLevel
    {
        None,
        Part,
        All,
    }
}
