// Stand-in for Sytazo.Paint.Framework.Settings.IAttachedSetting (the maker's whiteboard framework).

namespace Sytazo.Paint.Framework.Settings
{
    /// <summary>
    /// An object configured by a board settings instance.
    /// </summary>
    public interface IAttachedSetting<T> where T : BoardSettings
    {
        T Settings { get; }
    }
}
