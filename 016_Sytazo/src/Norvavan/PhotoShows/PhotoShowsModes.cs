/*
 * Groups the selection, pen and eraser modes used in photo shows and attaches the group to a Board
 * through an attached property, so code that holds only the board can get it back with FromBoard.
 */
using System.Windows;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Inks;

namespace Sytazo.Norvavan.PhotoShows
{
    internal class PhotoShowsModes
    {
        public PhotoShowsModes(Board board)
        {
            this.Selection = new PhotoShowsSelectionMode();
            this.Pen = new PhotoShowsWritingMode();
            this.Eraser = new EraserMode();

            // Creating an instance is what registers it, so FromBoard returns null for a board
            // that never had one created.
            board.SetValue(PhotoShowsModesProperty, this);
        }

        public static readonly DependencyProperty PhotoShowsModesProperty = DependencyProperty.RegisterAttached(
            "PhotoShowsModes", typeof(PhotoShowsModes), typeof(PhotoShowsModes), new PropertyMetadata(null));

        public PhotoShowsSelectionMode Selection { get; }

        public PhotoShowsWritingMode Pen { get; }

        public EraserMode Eraser { get; }

        public Mode LastModeInSinglePhotoSlide { get; set; }

        public static PhotoShowsModes FromBoard(Board board)
        {
            return (PhotoShowsModes)board.GetValue(PhotoShowsModesProperty);
        }
    }
}
