/*
 * Attaches a Board to an undo/redo operation after insertion. It walks into combined operations so
 * that every nested operation receives the same board.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Documents;

namespace Sytazo.Norvavan.PhotoShows
{
    public static class UndoRedoProviderPatch
    {
        public static void PostPatch_Insert(Board board, IOperation operation)
        {
            InjectBoard(board, operation);
        }

        /// <summary>
        /// An operation that implements both board interfaces gets the board assigned once through
        /// each. Recursion follows CombinationOperation.Operations to any depth.
        /// </summary>
        private static void InjectBoard(Board board, IOperation operation)
        {
            if (operation is IBoardOperation boardOperation)
            {
                boardOperation.Board = board;
            }

            // 注入 IInjectBoardOperation。
            if (operation is IInjectBoardOperation injectBoardOperation)
            {
                injectBoardOperation.Board = board;
            }

            // 处理合并操作。
            if (operation is CombinationOperation combinationOperation)
            {
                foreach (var subOperation in combinationOperation.Operations)
                {
                    InjectBoard(board, subOperation);
                }
            }
        }
    }
}
