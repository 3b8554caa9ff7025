// Stand-in for Sytazo.Paint.Framework.BoardFilterProvider (the maker's whiteboard framework).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// The filters of each board, which see the input before the board's mode.
    /// </summary>
    public static class BoardFilterProvider
    {
        private static readonly ConditionalWeakTable<Board, List<Filter>> Filters = new();

        public static void AddFilter(Board board, Filter filter) => Filters.GetOrCreateValue(board).Add(filter);
    }
}
