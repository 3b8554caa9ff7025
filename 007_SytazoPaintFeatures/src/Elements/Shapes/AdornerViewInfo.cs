/*
 * Holds the bookkeeping for one anchor: the reverse-searched visual child index, whether the
 * segments before and after it are short lines, and which curve index each side belongs to. The
 * constructor resets every value through InitData, and IsSameBesizer compares the two curve
 * indices.
 */
namespace Sytazo.Paint.Features.Elements.Shapes
{
    class AdornerViewInfo
    {
        /// <summary>
        /// 逆向查找visual Child索引，找到形状的VisualIndex的时候，生成一个形状对应一个锚点
        /// </summary>
        public int VisualIndex { get; set; }

        /// <summary>
        /// 此对象是否是小线段
        /// </summary>
        public bool PreIsLine { get; set; }

        /// <summary>
        /// 此对象是否是小线段
        /// </summary>
        public bool NextIsLine { get; set; }

        /// <summary>
        /// 对应的曲线index
        /// </summary>
        public int PreBesizerIndex { get; set; }

        /// <summary>
        /// 对应的曲线index
        /// </summary>
        public int NextBesizerIndex { get; set; }

        /// <summary>
        /// 仅用于绘制形状无效的过程中
        /// </summary>
        public bool IsGetCorrectViewInfo { get; set; }

        public AdornerViewInfo()
        {
            InitData();
        }

        public void InitData()
        {
            VisualIndex = -1;
            PreIsLine = true;
            NextIsLine = true;
            PreBesizerIndex = -1;
            // The reset defaults -1 and -2 differ, so a freshly reset object reports IsSameBesizer
            // as false until both sides are set to the same curve index.
            NextBesizerIndex = -2;
            IsGetCorrectViewInfo = true;
        }

        public bool IsSameBesizer()
        {
            return PreBesizerIndex == NextBesizerIndex;
        }
    }
}
