// Stand-in for Sytazo.Windows.Media.Snapshot (the maker's WPF library).
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Sytazo.Windows.Media
{
    public static class Snapshot
    {
        private const int SrcCopy = 0x00CC0020;

        /// <summary>
        /// A frozen image of what the screen shows inside <paramref name="screenRect"/> (pixels).
        /// </summary>
        public static ImageSource Take(Rect screenRect)
        {
            int width = Math.Max(1, (int)screenRect.Width);
            int height = Math.Max(1, (int)screenRect.Height);
            IntPtr screenDc = GetDC(IntPtr.Zero);
            IntPtr memoryDc = CreateCompatibleDC(screenDc);
            IntPtr bitmap = CreateCompatibleBitmap(screenDc, width, height);
            IntPtr old = SelectObject(memoryDc, bitmap);
            try
            {
                BitBlt(memoryDc, 0, 0, width, height, screenDc, (int)screenRect.X, (int)screenRect.Y, SrcCopy);
                var source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(bitmap, IntPtr.Zero, Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());
                source.Freeze();
                return source;
            }
            finally
            {
                SelectObject(memoryDc, old);
                DeleteObject(bitmap);
                DeleteDC(memoryDc);
                ReleaseDC(IntPtr.Zero, screenDc);
            }
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDc);

        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateCompatibleDC(IntPtr hDc);

        [DllImport("gdi32.dll")]
        private static extern IntPtr CreateCompatibleBitmap(IntPtr hDc, int width, int height);

        [DllImport("gdi32.dll")]
        private static extern IntPtr SelectObject(IntPtr hDc, IntPtr hObject);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteDC(IntPtr hDc);

        [DllImport("gdi32.dll")]
        private static extern bool BitBlt(IntPtr hDest, int xDest, int yDest, int width, int height, IntPtr hSource,
            int xSource, int ySource, int rop);
    }
}
