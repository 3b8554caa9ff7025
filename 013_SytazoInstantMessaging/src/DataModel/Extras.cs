namespace Sytazo.InstantMessaging.DataModel
{
    /// <summary>
    /// Extra values sent with the user's auth.
    /// </summary>
    public class Extras
    {
    }
}
