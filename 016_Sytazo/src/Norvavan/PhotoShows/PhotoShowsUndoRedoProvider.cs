/*
 * Keeps undo history for a photo-show board in two lists, with the last item of each as its top.
 * Insert pushes operations, and Undo, Redo and DangrousUndo move them between the lists. Element
 * operations of slides other than the current one are passed over. Interceptors may see each
 * undone or redone operation. Exceptions are collected and the first is rethrown after the lists
 * are updated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using Sytazo.Documents;
using Sytazo.Norvavan.PhotoShows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Operations;
using Sytazo.Paint.Inks;

namespace Sytazo.Norvavan.PhotoShows;

internal class PhotoShowsUndoRedoProvider : IUndoRedoProvider
{
    private readonly Board _board;
    private readonly IPhotoShowsOperationInterceptor[] _interceptors;
    private readonly List<IOperation> _undoStack = new List<IOperation>();
    private readonly List<IOperation> _redoStack = new List<IOperation>();

    public PhotoShowsUndoRedoProvider(Board board, params IPhotoShowsOperationInterceptor[] interceptors)
    {
        _board = board ?? throw new ArgumentNullException(nameof(board));
        _interceptors = interceptors ?? throw new ArgumentNullException(nameof(interceptors));
    }

    public int CurrentState => _undoStack.Count;

    public bool CanUndo => _undoStack.Count > 0;

    public bool CanRedo => _redoStack.Count > 0;

    #region events...

    public event EventHandler<OperationEventArgs> UndoExecuting = null!;

    public event EventHandler<OperationEventArgs> RedoExecuting = null!;

    public event EventHandler<OperationEventArgs> UndoExecuted = null!;

    public event EventHandler<OperationEventArgs> RedoExecuted = null!;

    public event EventHandler UndoRedoEnableChanged = null!;

    #endregion

    public IUndoRedoTransaction BeginTransaction()
    {
        throw new NotSupportedException();
    }

    public void ClearAll()
    {
        // Read before clearing so the event fires only when something was undoable or redoable.
        var enableChanged = this.CanUndo || this.CanRedo;
        _undoStack.Clear();
        _redoStack.Clear();
        if (enableChanged)
        {
            this.UndoRedoEnableChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public void Insert(IOperation operation)
    {
        // This is true if either list already had items, so the event fires only when the first
        // operation goes into two empty lists. Insert does not clear the redo list.
        var enableChanged = this.CanUndo || this.CanRedo;
        if (operation is AddElementsOperation elementsOperation)
        {
            // The patch is applied to the original AddElementsOperation here and again to the
            // replacement after it is pushed.
            UndoRedoProviderPatch.PostPatch_Insert(_board, operation);
            // The first element's id, or an empty string when there are none, becomes the
            // operation id. Non-ink elements are left out of the replacement.
            operation = new AddInksOperation(elementsOperation.Elements.FirstOrDefault()?.Id ?? "",
                elementsOperation.GetSlide(), elementsOperation.Elements.OfType<Ink>());
        }

        _undoStack.Add(operation);
        UndoRedoProviderPatch.PostPatch_Insert(_board, operation);

        if (!enableChanged)
        {
            this.UndoRedoEnableChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Undoes at most one operation: the oldest one on the current slide that match accepts,
    /// scanning from the bottom of the undo list. A predicate that throws counts as no match, and
    /// the scan goes on.
    /// </summary>
    public void DangrousUndo(Func<IOperation, bool> match, bool withInterceptors = true)
    {
        var exceptions = new List<Exception>();

        for (int i = 0; i < _undoStack.Count; i++)
        {
            IOperation operation = _undoStack[i];

            if (!this.CheckIsCurrentSlide(operation))
                continue;

            bool b = false;
            try
            {
                b = match.Invoke(operation);
            }
            catch (Exception e)
            {
                exceptions.Add(e);
            }

            if (b)
            {
                try
                {
                    this.UndoCore(operation, withInterceptors);
                    break;
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                    break;
                }
                finally
                {
                    // This runs on both break paths, so the operation moves to the redo list even
                    // when its undo threw. The loop then ends, so no later index is affected.
                    _undoStack.RemoveAt(i);
                    _redoStack.Add(operation);
                }
            }
        }

        var exception = exceptions.FirstOrDefault();
        if (exception != null)
        {
            ExceptionDispatchInfo.Capture(exception).Throw();
        }
    }

    public void Undo(int levels = 1)
    {
        var exceptions = new List<Exception>();

        for (int i = 0; i < _undoStack.Count; i++)
        {
            // Walks from the newest item. After each undo, i is stepped back so the same offset
            // from the end reaches the next older one. With A, B, C and levels 2, C and then B are
            // undone.
            var operation = _undoStack[_undoStack.Count - i - 1];
            if (!this.CheckIsCurrentSlide(operation))
                continue;
            try
            {
                // levels is decremented before the undo, so a failing undo still uses up a level
                // and still moves to the redo list. Levels of 0 or less still undo one operation.
                levels -= 1;
                this.UndoCore(operation, true);
            }
            catch (Exception ex)
            {
                exceptions.Add(ex);
            }
            finally
            {
                _undoStack.Remove(operation);
                _redoStack.Add(operation);
                i--;
            }

            if (levels <= 0)
            {
                break;
            }
        }

        var exception = exceptions.FirstOrDefault();
        if (exception != null)
        {
            ExceptionDispatchInfo.Capture(exception).Throw();
        }
    }

    public void Redo(int levels = 1)
    {
        var exceptions = new List<Exception>();

        for (int i = 0; i < _redoStack.Count; i++)
        {
            // Mirrors Undo from the newest end of the redo list, and RedoCore always runs the
            // interceptors.
            var operation = _redoStack[_redoStack.Count - i - 1];
            if (!this.CheckIsCurrentSlide(operation))
                continue;

            try
            {
                levels -= 1;
                this.RedoCore(operation);
            }
            catch (Exception ex)
            {
                exceptions.Add(ex);
            }
            finally
            {
                _redoStack.Remove(operation);
                _undoStack.Add(operation);
                i--;
            }

            if (levels <= 0)
            {
                break;
            }
        }

        var exception = exceptions.FirstOrDefault();
        if (exception != null)
        {
            ExceptionDispatchInfo.Capture(exception).Throw();
        }
    }

    private void UndoCore(IOperation operation, bool withInterceptors = true)
    {
        operation.Undo();
        if (withInterceptors)
        {
            foreach (IPhotoShowsOperationInterceptor interceptor in _interceptors)
            {
                interceptor.OnUndo(operation);
            }
        }
    }

    private void RedoCore(IOperation operation)
    {
        operation.Redo();
        foreach (IPhotoShowsOperationInterceptor interceptor in _interceptors)
        {
            interceptor.OnRedo(operation);
        }
    }

    private bool CheckIsCurrentSlide(IOperation operation)
    {
        // Operations that aren't ElementOperation always count as current. Others must carry the
        // current slide's id, compared ordinally.
        return operation is not ElementOperation eo ||
               string.Equals(eo.SlideId, _board.CurrentSlide.Id, StringComparison.Ordinal);
    }
}
