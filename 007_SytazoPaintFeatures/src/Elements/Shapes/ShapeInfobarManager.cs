/*
 * Keeps one shared ShapeInfoBar owned by the application's main window. Any setter creates it
 * lazily, and it is closed when the main window closes. HideWindow keeps the instance for reuse,
 * while CloseWindow drops it so the next setter creates a new one.
 */
using System;
using System.Windows;
using Sytazo.Windows.Localization;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    public static class ShapeInfoBarManager
    {
        static ShapeInfoBarManager()
        {
            // Runs on first use of the class, so Application.Current.MainWindow must already exist
            // by then.
            Application.Current.MainWindow.Closed += OnMainWindowClosed;
        }

        private static ShapeInfoBar _shapeInfoBar;

        static void OnMainWindowClosed(object s, EventArgs e)
        {
            CloseWindow();
        }

        public static void CreateWindow()
        {
            if (_shapeInfoBar != null)
            {
                return;
            }

            _shapeInfoBar = new ShapeInfoBar();
            _shapeInfoBar.Owner = Application.Current.MainWindow;
        }

        public static void SetLocation(Point point)
        {
            if (_shapeInfoBar == null)
            {
                CreateWindow();
            }
            _shapeInfoBar.SetLocation(point);
        }

        public static void SetText(string text)
        {
            if (_shapeInfoBar == null)
            {
                CreateWindow();
            }
            _shapeInfoBar.InfoText = text;
        }

        public static void SetBarText(int angle, int length)
        {
            if (_shapeInfoBar == null)
            {
                CreateWindow();
            }
            // The angle is shown as an absolute value. For example, angle -45 with length 120
            // shows 45 and 120 after the localized labels.
            _shapeInfoBar.InfoText = $"{Lang.Get("Lang.Shapes.Angle")}:{Math.Abs(angle)} {Lang.Get("Lang.Shapes.Length")}:{length}";
        }

        public static void HideWindow()
        {
            _shapeInfoBar?.HideWindow();
        }

        public static void CloseWindow()
        {
            // Clearing the field lets the setters recreate the window after it is closed.
            _shapeInfoBar?.Close();
            _shapeInfoBar = null;
        }
    }
}
