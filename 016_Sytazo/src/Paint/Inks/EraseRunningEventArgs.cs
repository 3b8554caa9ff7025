/*
 * Event data for erase progress, adding no members to the base.
 */
namespace Sytazo.Paint.Inks
{
    public class EraseRunningEventArgs : EraseEventArgs
    {
    }
}
