// Stand-in for Sytazo.Paint.Framework.Element (the maker's whiteboard framework): the members the ink
// elements use.
namespace Sytazo.Paint.Framework
{
    public partial class Element
    {
        public void SetId(string id) => Id = id;
    }
}
