// Stand-in for Sytazo.Paint.Framework.Level.LevelMoveResultCollection (the maker's whiteboard framework).
using System.Collections.Generic;

namespace Sytazo.Paint.Framework.Level
{
    /// <summary>
    /// Level moves done by one operation, so they can be undone.
    /// </summary>
    public class LevelMoveResultCollection : List<object>
    {
        public void Undo()
        {
        }

        public void Redo()
        {
        }

        public static LevelMoveResultCollection Combine(LevelMoveResultCollection? first, LevelMoveResultCollection? second)
        {
            var result = new LevelMoveResultCollection();
            if (first != null)
            {
                result.AddRange(first);
            }

            if (second != null)
            {
                result.AddRange(second);
            }

            return result;
        }
    }
}
