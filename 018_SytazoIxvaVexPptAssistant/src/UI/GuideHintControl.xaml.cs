/*
 * Shows a guide bar with its show storyboard unless the guide was already completed according to
 * GuideConfiguration. When SiaEntry.IsConfigurationDisabled is true, the configuration is never
 * read or written, so the guide shows on every TryShowGuide call. OnGuideExecuted, reached through
 * the close button, hides the bar and persists completion.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Sytazo.IxvaVex.Api.SIA;
using GuideConfiguration = Sytazo.IxvaVex.PptAssistant.GuideConfiguration;

namespace Sytazo.IxvaVex.PptAssistant.UI
{
    public partial class GuideHintControl : UserControl
    {
        public GuideHintControl()
        {
            InitializeComponent();
        }

        public void TryShowGuide()
        {
            // With configuration disabled, the GuideExecuted flag is skipped here and is also not
            // set in OnGuideExecuted, so dismissing the guide does not stop it reappearing.
            if (SiaEntry.IsConfigurationDisabled)
            {
                Visibility = Visibility.Visible;
                (Resources["ShowGuideStoryBoard"] as Storyboard)?.Begin();
            }
            else
            {
                // Set by OnGuideExecuted, so once the guide is dismissed, later calls leave
                // Visibility unchanged.
                if (AppConfigurator.Of<GuideConfiguration>().GuideExecuted)
                {
                    return;
                }

                Visibility = Visibility.Visible;
                (Resources["ShowGuideStoryBoard"] as Storyboard)?.Begin();
            }
        }

        /// <summary>
        /// 隐藏引导条
        /// </summary>
        public void HideGuide()
        {
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 当引导条按钮被点击，隐藏引导条
        /// </summary>
        public void OnGuideExecuted()
        {
            HideGuide();

            if (SiaEntry.IsConfigurationDisabled)
            {
                return;
            }

            // Records version 1 and then the executed flag that TryShowGuide checks.
            AppConfigurator.Of<GuideConfiguration>().GuideVersion = 1;
            AppConfigurator.Of<GuideConfiguration>().GuideExecuted = true;
        }

        private void GuideCloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            OnGuideExecuted();
        }

        /// <summary>
        /// Passing null removes the animation, so RenderTransform falls back to its local value
        /// instead of the held end value.
        /// </summary>
        private void ShowGuideStoryBoard_OnCompleted(object sender, System.EventArgs e)
        {
            // 动画结束后需要 reset transform ，不然会阻止浏览器界面的移动
            GuideGrid.BeginAnimation(RenderTransformProperty, null);
        }
    }
}
