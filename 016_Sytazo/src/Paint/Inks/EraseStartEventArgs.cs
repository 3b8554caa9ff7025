/*
 * Event data for the start of an erase, adding no members.
 */
namespace Sytazo.Paint.Inks
{
    public class EraseStartEventArgs : EraseEventArgs
    {
    }
}
