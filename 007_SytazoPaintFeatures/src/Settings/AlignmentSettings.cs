/*
 * Settings for the alignment lines drawn while elements are moved or dragged: the pen that draws
 * them, how far each line runs past its ends, and an end length. Each setter goes through SetValue
 * on the settings base.
 */
using System.Windows.Media;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows.Media;
using Pen = System.Windows.Media.Pen;

namespace Sytazo.Paint.Features.Settings
{
    /// <summary>
    /// 对齐线配置 - 移动时的对齐线 拖拽时的参考对齐线
    /// </summary>
    public class AlignmentSettings : BoardSettings
    {
        /// <summary>
        /// Both distances default to 5.
        /// </summary>
        private double _lineOutOffset = 5;
        private double _endLength = 5;
        private Pen _pen;

        public Pen Pen
        {
            get
            {
                // A default pen is built on the first read and frozen. Assigning null makes the
                // next read build it again.
                if (_pen is null)
                {
                    // The width is the value 1 passed through GetRoundDpiScaledThickness, and both
                    // line ends are round.
                    Pen pen = new Pen(BrushCreator.GetOrCreate("#FF79AC2E"), 1d.GetRoundDpiScaledThickness())
                              {
                                  StartLineCap = PenLineCap.Round,
                                  EndLineCap = PenLineCap.Round
                              };
                    pen.Freeze();
                    _pen = pen;
                }

                return _pen;
            }

            // An assigned pen is stored as it is and is not frozen here.
            set => SetValue(ref _pen, value, nameof(Pen));
        }

        public double LineOutOffset
        {
            get => _lineOutOffset;
            set => SetValue(ref _lineOutOffset, value, nameof(LineOutOffset));
        }

        public double EndLength
        {
            get => _endLength;
            set => SetValue(ref _endLength, value, nameof(EndLength));
        }
    }
}
