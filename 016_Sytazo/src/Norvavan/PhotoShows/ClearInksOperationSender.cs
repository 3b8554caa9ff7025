/*
 * Interceptor that sends an UndoRedoAnnotation notice on the PhotoShows channel each time a
 * RemoveInksOperation is undone or redone, with the undo or redo direction in Type.
 */
using Sytazo.Composition;

namespace Sytazo.Norvavan.PhotoShows;

internal class ClearInksOperationSender : PhotoShowsOperationInterceptor<RemoveInksOperation>
{
    protected override void OnUndo(RemoveInksOperation operation)
    {
        // Action carries the operation id, the value that
        // MobileUndoRedoProvider.IsClearingOperation compares when such a notice comes back from
        // another app.
        Container.Current.Get<IPhotoShowsNotify>().NotifyFromPhotoShows.Notify(PhotoShowsNotifyId.UndoRedoAnnotation, new UndoRedoAnnotationInfo
        {
            Action = operation.OperationId,
            Type = PhotoShowsMessageExtensions.Undo
        });
    }

    protected override void OnRedo(RemoveInksOperation operation)
    {
        Container.Current.Get<IPhotoShowsNotify>().NotifyFromPhotoShows.Notify(PhotoShowsNotifyId.UndoRedoAnnotation, new UndoRedoAnnotationInfo
        {
            Action = operation.OperationId,
            Type = PhotoShowsMessageExtensions.Redo
        });
    }
}
