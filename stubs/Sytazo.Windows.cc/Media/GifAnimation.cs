// Stand-in for Sytazo.Windows.Media.GifAnimation (the maker's WPF library).
using System;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Sytazo.Windows.Media
{
    /// <summary>
    /// The frames of a GIF file and their playback.
    /// </summary>
    public class GifAnimation
    {
        private readonly GifBitmapDecoder _decoder;
        private readonly Action<BitmapSource> _showFrame;
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
        private int _index;

        public GifAnimation(string fileName, Action<BitmapSource> showFrame)
        {
            _decoder = new GifBitmapDecoder(new Uri(fileName, UriKind.RelativeOrAbsolute), BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            _showFrame = showFrame;
            _timer.Tick += (s, e) => ShowFrame((_index + 1) % Math.Max(1, _decoder.Frames.Count));
        }

        public double LogicalWidth => _decoder.Frames.Count > 0 ? _decoder.Frames[0].PixelWidth : 0;

        public double LogicalHeight => _decoder.Frames.Count > 0 ? _decoder.Frames[0].PixelHeight : 0;

        public int CheckImageCount() => _decoder.Frames.Count;

        /// <summary>
        /// Shows the first frame; <paramref name="play"/> also starts playback.
        /// </summary>
        public void Init(bool play)
        {
            ShowFrame(0);
            if (play)
            {
                Play();
            }
        }

        public void Play() => _timer.Start();

        public void Stop() => _timer.Stop();

        private void ShowFrame(int index)
        {
            if (_decoder.Frames.Count == 0)
            {
                return;
            }

            _index = index;
            _showFrame(_decoder.Frames[index]);
        }
    }
}
