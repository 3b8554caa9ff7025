/*
 * Bundles the selection, pen and eraser modes built for one board; Start and Stop reach only the
 * selection and pen modes, which subscribe to and unsubscribe from mobile notifications, while the
 * eraser mode is only constructed.
 */
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;

namespace Sytazo.Norvavan.PhotoShows
{
    internal class MobilePhotoShowsModes
    {
        public MobilePhotoShowsModes(Board board)
        {
            this.Selection = new MobilePhotoShowsSelectionMode(board);
            this.Pen = new MobilePhotoShowsWritingMode(board);
            this.Eraser = new EraserMode();
        }

        public MobilePhotoShowsSelectionMode Selection { get; }
        public MobilePhotoShowsWritingMode Pen { get; }
        public EraserMode Eraser { get; }

        public void Start()
        {
            this.Selection.Start();
            this.Pen.Start();
        }

        internal void Stop()
        {
            this.Selection.Stop();
            this.Pen.Stop();
        }
    }
}
