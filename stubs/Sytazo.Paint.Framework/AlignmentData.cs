// Stand-in for Sytazo.Paint.Framework.AlignmentData (the maker's whiteboard framework): one snap guide.
namespace Sytazo.Paint.Framework
{
    public abstract class AlignmentData
    {
        /// <summary>
        /// Absorbs <paramref name="data"/> into this guide when they coincide; false keeps both.
        /// </summary>
        public virtual bool Merge(AlignmentData data, double threshold) => false;
    }
}
