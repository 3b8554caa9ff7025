/*
 * Holds the window widths and sizes at which the photo-show layout adapts, and a shared
 * IAdaptiveResourceInfo object that writes a chosen threshold into an AdaptiveCondition. Each Size
 * field pairs one width constant with a height. WidthList gathers three of the widths in ascending
 * order for callers to compare against.
 */
using Sytazo.Windows;
using System.Collections.Generic;
using System.Windows;

namespace Sytazo.Norvavan.PhotoShows
{
    static class AdaptiveValues
    {
        /// <summary>
        /// XGA的宽度
        /// </summary>
        public const double XgaWidth = 0;
        /// <summary>
        /// WXGA的宽度
        /// </summary>
        public const double WxgaWidth = 1100;
        /// <summary>
        /// HD的宽度
        /// </summary>
        public const double HdWidth = 0;
        /// <summary>
        /// FHD的宽度
        /// </summary>
        public const double FhdWidth = 1500;
        /// <summary>
        /// UHD的宽度
        /// </summary>
        public const double UhdWidth = 3000;

        /// <summary>
        /// XGA的大小
        /// </summary>
        public static readonly Size Xga = new Size(XgaWidth, 0);
        /// <summary>
        /// WXGA的大小
        /// </summary>
        public static readonly Size Wxga = new Size(WxgaWidth, 618);
        /// <summary>
        /// HD的大小
        /// </summary>
        public static readonly Size Hd = new Size(HdWidth, 0);
        /// <summary>
        /// FHD的大小
        /// </summary>
        public static readonly Size Fhd = new Size(FhdWidth, 840);
        /// <summary>
        /// UHD的大小
        /// </summary>
        public static readonly Size Uhd = new Size(UhdWidth, 1680);

        /// <summary>
        /// 适配宽度列表，可参考此列表判断当前是哪个适配宽度。
        /// </summary>
        public static readonly double[] WidthList = new[] { XgaWidth, FhdWidth, UhdWidth };

        /// <summary>
        /// AdaptiveResourceFormats 配置信息
        /// </summary>
        public static readonly IAdaptiveResourceInfo ResourceFormats = new AdaptiveResourceFormatObject();

        /// <summary>
        /// Implements the format-dictionary members of both resource-info interfaces explicitly, so
        /// they are reachable only through an interface reference. Both dictionaries are null here,
        /// and the two AssignAdaptiveValue overloads carry the actual work.
        /// </summary>
        private class AdaptiveResourceFormatObject : IAdaptiveResourceInfo, IAdaptiveResourceInfo2
        {
            Dictionary<double, string> IAdaptiveResourceInfo.AdaptiveResourceFormats { get; } = null;

            Dictionary<Size, string> IAdaptiveResourceInfo2.AdaptiveResourceFormats2 { get; } = null;

            /// <summary>
            /// The width overload sets the condition's minimum window width to the threshold, for
            /// example 1500 for the FHD step.
            /// </summary>
            public void AssignAdaptiveValue(AdaptiveCondition condition, double value)
            {
                condition.MinWindowWidth = value;
            }

            /// <summary>
            /// The size overload sets the minimum window size instead. For example, Fhd gives 1500
            /// by 840, and Uhd is exactly twice that.
            /// </summary>
            public void AssignAdaptiveValue(AdaptiveCondition condition, Size value)
            {
                condition.MinWindowSize = value;
            }
        }
    }
}
