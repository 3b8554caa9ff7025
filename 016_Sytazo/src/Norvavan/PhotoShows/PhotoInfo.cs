/*
 * Data shapes for photos and annotations; only Extension does any work.
 */
using System;

namespace Sytazo.Norvavan.PhotoShows
{
    public class PhotoInfo
    {
        private string _extension;

        public string Id { get; set; }

        public string DownloadUrl { get; set; }

        public string Extension
        {
            get => _extension;
            // Normalizes to a leading dot: "jpg" becomes ".jpg", ".png" stays, null stays null,
            // and an empty string becomes ".".
            set => _extension = value?.StartsWith(".", StringComparison.OrdinalIgnoreCase) is false
                ? "." + value
                : value;
        }

        public int PhotoWidth { get; set; }

        public int PhotoHeight { get; set; }
    }

    public class InkAttributesInfo
    {
        public string Color { get; set; }

        public int Width { get; set; }
    }

    public class AnnotationPositionInfo
    {
        public string Ink { get; set; }

        public byte Type { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public InkAttributesInfo InkAttributes { get; set; }
    }

    public class AnnotationStateInfo
    {
        /// <summary>
        /// Filled for the sync reply from the board's mode name and ink color and width.
        /// </summary>
        public BoardState State { get; set; }

        public string Color { get; set; }

        public int Width { get; set; }
    }
}
