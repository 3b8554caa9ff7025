/*
 * Sets each medal view's DataContext to the AwardedMedals entry for its id and scales it through
 * its LayoutTransform: in the grid layout three or more medals shrink to 0.5, otherwise, and in
 * single view, scale is 1.0. ViewModel casts DataContext, so that must hold a PhotoShowsViewModel.
 */
using Sytazo.Windows.Threading;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 获奖勋章的网格视图
    /// </summary>
    internal class AwardedMedalGridView : PhotoShowsGridView<AwardedMedalView>
    {
        /// <summary>
        /// 视图模型
        /// </summary>
        public AwardedMedalsViewModel ViewModel => ((PhotoShowsViewModel)DataContext).AwardedMedals;

        // 在应用网格布局的元素时触发
        protected override void OnApplyingGridElement(AwardedMedalView view, string id)
        {
            // 多勋章存在时网格布局时缩小显示
            FitScaling(view, ViewModel.Count > 2 ? 0.5 : 1.0);
            view.DataContext = ViewModel[id];
        }

        // 在应用单张显示的元素时触发
        protected override void OnApplyingSingleElement(AwardedMedalView view, string id)
        {
            FitScaling(view, 1.0);
            view.DataContext = ViewModel[id];
        }

        // 适配动画的缩放
        private void FitScaling(FrameworkElement view, double scale)
        {
            // An existing ScaleTransform is reused and only its two scales change; any other
            // transform is replaced by a new one.
            if (view.LayoutTransform is ScaleTransform transform)
            {
                transform.ScaleX = scale;
                transform.ScaleY = scale;
            }
            else
            {
                view.LayoutTransform = new ScaleTransform() { ScaleX = scale, ScaleY = scale };
            }
        }
    }
}
