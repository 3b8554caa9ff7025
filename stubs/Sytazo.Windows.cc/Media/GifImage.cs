// Stand-in for Sytazo.Windows.Media.GifImage (the maker's WPF library).
using System.ComponentModel;
using System.Windows.Controls;

namespace Sytazo.Windows.Media
{
    /// <summary>
    /// Plays a GIF file.
    /// </summary>
    public class GifImage : Image, ISupportInitialize
    {
        public string? FileName { get; set; }

        public GifAnimation? GifAnimation { get; private set; }

        public override void EndInit()
        {
            base.EndInit();
            if (!string.IsNullOrEmpty(FileName))
            {
                GifAnimation = new GifAnimation(FileName, frame => Source = frame);
            }
        }

        public void Play() => GifAnimation?.Play();

        public void Stop() => GifAnimation?.Stop();
    }
}
