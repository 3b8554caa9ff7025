/*
 * Lets another app undo annotations here by message. After Start, each UndoRedoAnnotation notice
 * is handled on the UI dispatcher. There the first matching operation on the current slide is
 * undone, and a reply goes back under the notice's TraceID with code 0 or -1.
 */
using System;
using System.Linq;
using System.Windows;
using Sytazo.Composition;
using Sytazo.Documents;
using Sytazo.Norvavan.PhotoShows;
using Sytazo.Paint.Inks;
using Sytazo.Windows.Threading;

namespace Sytazo.Norvavan.PhotoShows;

internal class MobileUndoRedoProvider
{
    private readonly PhotoShowsUndoRedoProvider _undoRedo;

    public MobileUndoRedoProvider(PhotoShowsUndoRedoProvider undoRedoProvider)
    {
        _undoRedo = undoRedoProvider ?? throw new ArgumentNullException(nameof(undoRedoProvider));
    }

    public void Start()
    {
        // Stop runs first, so a repeated Start unregisters the handler before registering it
        // again.
        this.Stop();
        var notify = Container.Current.Get<IPhotoShowsNotify>();
        notify.NotifyFromOther.RegisterNotify<UndoRedoAnnotationInfo>(PhotoShowsNotifyId.UndoRedoAnnotation, this.Receiver_UndoRedoAnnotation);
    }

    public void Stop()
    {
        var notify = Container.Current.Get<IPhotoShowsNotify>();
        notify.NotifyFromOther.UnregisterNotify<UndoRedoAnnotationInfo>(PhotoShowsNotifyId.UndoRedoAnnotation, this.Receiver_UndoRedoAnnotation);
    }

    private async void Receiver_UndoRedoAnnotation(UndoRedoAnnotationInfo e)
    {
        // Moves to the UI thread before the undo lists or the board are touched.
        await ThreadSwitcher.ResumeForegroundAsync(Application.Current.Dispatcher);

        // A null or empty Action sends no reply at all.
        if (!string.IsNullOrEmpty(e.Action))
        {
            try
            {
                // This matches an ink added with the Action id or a removal whose operation id
                // equals it. The notice's Type is not read here. With interceptors off, this undo
                // sends no notice back. DangrousUndo rethrows the first exception it collected,
                // which becomes the -1 reply below.
                this._undoRedo.DangrousUndo(
                    x => this.IsWritingOperation(x, e.Action) || this.IsClearingOperation(x, e.Action), false);

                MobileMessageReplyingExtensions.AnnotationReply(PhotoShowsNotifyId.ReplyUndoRedoAnnotation, e.TraceID, 0, "Ok");
            }
            catch (Exception ex)
            {
                MobileMessageReplyingExtensions.AnnotationReply(PhotoShowsNotifyId.ReplyUndoRedoAnnotation, e.TraceID, -1, ex, nameof(Receiver_UndoRedoAnnotation));
            }
        }
    }

    private bool IsWritingOperation(IOperation operation, string actionId)
    {
        return operation is AddInksOperation addOp &&
               addOp.Inks?.Where(x => string.Equals(actionId, x.Id, StringComparison.Ordinal))
                   .ToArray() is { Length: > 0 };
    }

    private bool IsClearingOperation(IOperation operation, string actionId)
    {
        return operation is RemoveInksOperation removeOp &&
               string.Equals(actionId, removeOp.OperationId, StringComparison.Ordinal);
    }
}
