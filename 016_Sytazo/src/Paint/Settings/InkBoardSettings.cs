using System.Windows.Media;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Inks;

namespace Sytazo.Paint.Settings
{
    /// <summary>
    /// 笔迹设置
    /// </summary>
    public class InkBoardSettings : BoardSettings, IUpdateBoardSettings
    {
        private double _inkThickness = 3;
        private Color _inkColor = Colors.Black;
        private double _inkScale = 1;
        private InkType _inkType;
        private bool _ignorePressure;
        private bool _normalizeInkThickness;

        public double InkThickness
        {
            get => _inkThickness;
            set => SetValue(ref _inkThickness, value, nameof(InkThickness));
        }

        public Color InkColor
        {
            get => _inkColor;
            set => SetValue(ref _inkColor, value, nameof(InkColor));
        }

        /// <summary>
        /// 笔迹粗细的缩放
        /// </summary>
        public double InkScale
        {
            get => _inkScale;
            set => SetValue(ref _inkScale, value, nameof(InkScale));
        }

        public InkType InkType
        {
            get => _inkType;
            set => SetValue(ref _inkType, value, nameof(InkType));
        }

        public bool IgnorePressure
        {
            get => _ignorePressure;
            set => SetValue(ref _ignorePressure, value, nameof(IgnorePressure));
        }

        public bool NormalizeInkThickness
        {
            get => _normalizeInkThickness;
            set => SetValue(ref _normalizeInkThickness, value, nameof(NormalizeInkThickness));
        }

        /// <summary>
        /// 图案笔的图案
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage InkImage { get; set; }

        /// <summary>
        /// 设置所属的白板
        /// </summary>
        public Sytazo.Paint.Framework.Board Board { get; set; }

        public void UpdateBoardSettings(BoardSettings boardSettings) => SetBoardSettingsFrom((InkBoardSettings)boardSettings);

        public void SetBoardSettingsFrom(InkBoardSettings other)
        {
            InkThickness = other.InkThickness;
            InkColor = other.InkColor;
            InkScale = other.InkScale;
            InkType = other.InkType;
            IgnorePressure = other.IgnorePressure;
            NormalizeInkThickness = other.NormalizeInkThickness;
            InkImage = other.InkImage;
        }

        public new object MemberwiseClone() => base.MemberwiseClone();
    }
}
