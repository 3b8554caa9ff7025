/*
 * Base for undo and redo hooks that care about one operation type. The interface methods receive
 * any operation and pass it to the typed abstract methods only when it is a TOperation, ignoring
 * all others.
 */
using Sytazo.Documents;

namespace Sytazo.Norvavan.PhotoShows;

internal abstract class PhotoShowsOperationInterceptor<TOperation> : IPhotoShowsOperationInterceptor
    where TOperation : IOperation
{
    void IPhotoShowsOperationInterceptor.OnUndo(IOperation operation)
    {
        if (operation is TOperation op)
        {
            this.OnUndo(op);
        }
    }

    void IPhotoShowsOperationInterceptor.OnRedo(IOperation operation)
    {
        if (operation is TOperation op)
        {
            this.OnRedo(op);
        }
    }

    protected abstract void OnUndo(TOperation operation);

    protected abstract void OnRedo(TOperation operation);
}
