// Stand-in for Sytazo.Paint.Framework.EffectSaveInfo (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Stored form of an element effect.
    /// </summary>
    public abstract class EffectSaveInfo : Sytazo.Storage.SaveInfo
    {
    }
}
