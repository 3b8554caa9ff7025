/*
 * Interceptor that sends an UndoRedoAnnotation notice when an AddInksOperation is undone or
 * redone, with the id of the operation's first ink as Action.
 */
using System.Collections.Generic;
using Sytazo.Composition;
using Sytazo.Paint.Inks;

namespace Sytazo.Norvavan.PhotoShows;

internal class InkOperationSender : PhotoShowsOperationInterceptor<AddInksOperation>
{
    protected override void OnUndo(AddInksOperation operation)
    {
        IReadOnlyList<Ink> inks = operation.Inks;
        // When the list is null or empty, nothing is sent. Only the first ink's id goes out, and
        // IsWritingOperation on the receiving side accepts a match on any ink of the operation.
        if (inks != null && inks.Count > 0)
        {
            Container.Current.Get<IPhotoShowsNotify>().NotifyFromPhotoShows
                .Notify(PhotoShowsNotifyId.UndoRedoAnnotation,
                    new UndoRedoAnnotationInfo { Type = PhotoShowsMessageExtensions.Undo, Action = inks[0].Id });
        }
    }

    protected override void OnRedo(AddInksOperation operation)
    {
        IReadOnlyList<Ink> inks = operation.Inks;
        if (inks != null && inks.Count > 0)
        {
            Container.Current.Get<IPhotoShowsNotify>().NotifyFromPhotoShows
                .Notify(PhotoShowsNotifyId.UndoRedoAnnotation,
                    new UndoRedoAnnotationInfo { Type = PhotoShowsMessageExtensions.Redo, Action = inks[0].Id });
        }
    }
}
