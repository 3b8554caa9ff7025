/*
 * Internal hooks that each receive the IOperation of an undo or a redo.
 */
using Sytazo.Documents;

namespace Sytazo.Norvavan.PhotoShows
{
    internal interface IPhotoShowsOperationInterceptor
    {
        void OnUndo(IOperation operation);

        void OnRedo(IOperation operation);
    }
}
