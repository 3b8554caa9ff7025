/*
 * Applies photo transforms that arrive as notifications from a mobile sender to the main element
 * of the current slide. Start calls Stop first, so repeated starts leave a single registration of
 * the handler. The handler drops messages whose transform array fails validation, then continues
 * on the board's dispatcher thread. There the main element is rotated and refit if the rotation
 * changed, moved toward the received matrix, and every other element on the slide receives the
 * same overall change so they move with it.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;
using Sytazo.Windows.Threading;
using System;
using System.Linq;
using System.Windows.Media;

namespace Sytazo.Norvavan.PhotoShows
{
    internal class MobilePhotoShowsSelectionMode
    {
        private readonly Board _board;


        public MobilePhotoShowsSelectionMode(Board board)
        {
            _board = board ?? throw new System.ArgumentNullException(nameof(board));
        }

        internal void Start()
        {
            this.Stop();
            Composition.Container.Current.Get<IPhotoShowsNotify>().NotifyFromOther.RegisterNotify<TransformPhotoInfo>("TransformPhotoFromOther", OnTransformPhotoFormMobile);
        }

        internal void Stop()
        {
            Composition.Container.Current.Get<IPhotoShowsNotify>().NotifyFromOther.UnregisterNotify<TransformPhotoInfo>("TransformPhotoFromOther", OnTransformPhotoFormMobile);
        }

        private async void OnTransformPhotoFormMobile(TransformPhotoInfo e)
        {
            if (!e.Transform.IsMessageArrayForMatrixValid())
            {
                return;
            }

            await _board.Dispatcher.ResumeForegroundAsync();
            TransformPhotoFormMobile(e);
        }

        private void TransformPhotoFormMobile(TransformPhotoInfo e)
        {
            var slide = this._board.GetSlideById(e.Id);
            // Messages for any slide other than the one being shown are ignored.
            if (!ReferenceEquals(slide, this._board.CurrentSlide)) return;
            // The slide at index 0 is skipped; only slides with a positive index are transformed.
            if (this._board.GetSlideIndex(slide) > 0)
            {
                var mainElement = slide.GetMainElement();
                if (mainElement is { })
                {
                    var calculator = new ElementTransformDeltaCalculator(mainElement, false);
                    // The old state is captured before any rotation or matrix change, so the delta
                    // computed afterwards covers the rotation, the refit and the new matrix
                    // together.
                    calculator.RecordOldState();
                    _ = mainElement.Bounds;
                    if (e.Rotation != mainElement.Rotation)
                    {
                        mainElement.Rotation = e.Rotation;
                        slide.FitElementToCenter(mainElement, false, Stretch.Uniform);
                    }
                    var transform = mainElement.Transform;
                    // The received array is turned into a slide matrix and re-based to the
                    // element's origin; the delta from the current transform is then multiplied
                    // onto the element rather than assigning the matrix directly.
                    var newMatrix = slide.MessageArrayToSlideMatrix(e.Transform);
                    var newMatrix2 = mainElement.FixMatrixOriginFromElementToSlide(newMatrix);
                    var deltaTransform = transform.CalcDeltaTransform(newMatrix2);
                    mainElement.Transform *= deltaTransform;
                    _ = mainElement.Bounds;
                    // This delta is taken from the main element's recorded old and new states and
                    // applied to every other element.
                    var deltaTransform2 = calculator.RecordNewStateAndCalculateTransformFromTheOld();
                    foreach (var element in slide.Elements.Where(x => !ReferenceEquals(x, mainElement)))
                    {
                        element.Transform *= deltaTransform2;
                    }
                }
            }
        }
    }
}
