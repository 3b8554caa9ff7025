// Stand-in for Sytazo.Paint.Framework.IIdDefinition (the maker's whiteboard framework).
namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Something whose id can be set after creation.
    /// </summary>
    public interface IIdDefinition
    {
        void SetId(string id);
    }
}
