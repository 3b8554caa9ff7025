// Stand-in for Sytazo.Paint.Framework.Board (the maker's whiteboard framework): a board starts with
// one slide, and slides are added, removed and reset in bulk, as the PPT assistant's ink board does.
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Paint.Framework
{
    public partial class Board
    {
        public Board()
        {
            InsertAt(new Slide(), 0);
        }

        /// <summary>
        /// Appends <paramref name="slides"/> after the last slide.
        /// </summary>
        public void Insert(IList<Slide> slides)
        {
            foreach (var slide in slides)
            {
                Insert(slide);
            }
        }

        /// <summary>
        /// Removes the slides at the given indexes.
        /// </summary>
        public void DeleteAt(IEnumerable<int> indexes) => Delete(indexes.Select(GetSlide).OfType<Slide>().ToList());

        /// <summary>
        /// Removes every slide and starts again with one empty slide.
        /// </summary>
        public void Clear() => Clear(new Slide());

        /// <summary>
        /// Removes every slide and starts again with <paramref name="slide"/>.
        /// </summary>
        public void Clear(Slide slide)
        {
            Delete(Slides.ToList());
            Insert(slide);
            CurrentSlide = slide;
        }
    }
}
