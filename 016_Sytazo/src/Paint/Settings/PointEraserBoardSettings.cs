/*
 * Board setting for the point eraser's size, starting at 60 by 90, that raises a change
 * notification only when the new value differs.
 */
using System.Windows;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Settings
{
    // ReSharper disable once InconsistentNaming
    public class PointEraserBoardSettings : BoardSettings, IUpdateBoardSettings
    {
        private Size _pointEraserSize = new Size(60, 90);

        /// <summary>
        /// 点擦橡皮尺寸
        /// </summary>
        public Size PointEraserSize
        {
            get => _pointEraserSize;
            set
            {
                if (value.Equals(_pointEraserSize)) return;
                _pointEraserSize = value;
                OnPropertyChanged(nameof(PointEraserSize));
            }
        }

        public void UpdateBoardSettings(BoardSettings boardSettings)
        {
            // Passing another settings type throws InvalidCastException, and a null argument
            // throws NullReferenceException.
            PointEraserSize = ((PointEraserBoardSettings)boardSettings).PointEraserSize;
        }
    }
}
