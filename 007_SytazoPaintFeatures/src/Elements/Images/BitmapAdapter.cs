/*
 * Adapts a single-frame picture file to a FlexibleImage presenter. The presenter is built from the
 * adapter's file path, and the natural size, the viewbox and later source changes are all read
 * from or forwarded to that same FlexibleImage instance.
 */
using System.Windows;
using Sytazo.Windows.Media;

namespace Sytazo.Paint.Features.Elements.Images
{
    /// <summary>
    /// 静态图片图片
    /// </summary>
    public sealed class BitmapAdapter : PictureAdapter
    {
        /// <summary>
        /// 创建表示器
        /// </summary>
        /// <returns></returns>
        protected override FrameworkElement CreatePresenterCore()
        {
            // PictureAdapter.Initialize sets FileInfo before calling this, so FileInfo.FullName is
            // available here.
            return new FlexibleImage()
            {
                FileName           = FileInfo.FullName
            };
        }

        /// <summary>
        /// 获取 Host
        /// </summary>
        private FlexibleImage Host { get => (FlexibleImage)Presenter; }
        #region Base Override - 基类重写

        /// <summary>
        /// 获取图片原始大小
        /// </summary>
        public override Size OriginalSize { get => Host.NaturalSize; }

        /// <summary>
        /// 视窗
        /// </summary>
        protected internal override Rect Viewbox { get => Host.Viewbox; set => Host.Viewbox = value; }

        /// <summary>
        /// 源修改
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        protected override void OnSourceChanged(string oldValue, string newValue)
        {
            // The base class raises this only when a previous file existed, so the existing
            // presenter is pointed at the new path rather than being rebuilt.
            Host.FileName = newValue;
        }
        #endregion

        #region Utility - 工具

        /// <summary>
        /// 是否单帧图片
        /// </summary>
        protected internal override bool IsSingleFrameBitmap { get => true; }
        #endregion
    }
}
