/*
 * Desktop window with an anchor icon: two storyboards from its resources show or hide the icon,
 * GetAnchorIconLocation reports the anchor's top-left in window coordinates together with
 * IconGrid's margin, and a left click on the anchor executes MaximizePhotoShows. The click counts
 * only when the anchor has not moved between button down and button up.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 桌面主控窗口（桌面营造器窗口）
    /// 在白板端需切换到展示模式
    /// </summary>
    public partial class DesktopPhotoShowsWindow
    {
        /// <summary>
        /// Anchor position taken on button down and compared on button up; it keeps its default if
        /// an up arrives with no down before it.
        /// </summary>
        private Point _anchorPoint;

        /// <inheritdoc cref="DesktopPhotoShowsWindow"/>
        public DesktopPhotoShowsWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 执行图标出现的故事板动画
        /// </summary>
        public void AppearStoryboard()
        {
            ((Storyboard)Resources["DesktopPhotoShowsAppearStoryboard"]).Begin();
        }

        /// <summary>
        /// 执行图标消失的故事板动画
        /// </summary>
        public void DisappearStoryboard()
        {
            ((Storyboard)Resources["DesktopPhotoShowsDisappearStoryboard"]).Begin();
        }

        /// <summary>
        /// 获取图标锚点位置
        /// </summary>
        /// <returns>该图标相对于此窗口的位置</returns>
        public (Point location, Thickness margin) GetAnchorIconLocation()
        {
            return (AnchorBlock.TranslatePoint(new Point(0, 0), this), IconGrid.Margin);
        }

        private void AnchorBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A shift of 0.1 or more on either axis, for example X going from 100 to 100.5, means
            // the anchor moved and no maximize is run.
            var position = AnchorBlock.TranslatePoint(new Point(0, 0), this);

            // 仅当点击崩离坐标没有偏移时才认为是开始点击
            if (Math.Abs(position.X - _anchorPoint.X) < 0.1 &&
                Math.Abs(position.Y - _anchorPoint.Y) < 0.1)
            {
                PhotoShowsViewModel.Instance.MaximizePhotoShows.Execute(null);
            }
        }

        private void AnchorBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _anchorPoint = AnchorBlock.TranslatePoint(new Point(0, 0), this);
        }
    }
}
