/*
 * Drives a QR code window with four resource storyboards: one fades the content in, one fades it
 * out and hides the window, and a pair swaps the normal view for an enlarged code and back.
 * Show(path) loads the image and shows the window, which raises IsVisibleChanged; that handler
 * stops every storyboard and starts the intro. Each completion handler clears the running
 * animations and then writes the final opacities as plain values, so the next storyboard starts
 * from a known state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Diagnostics.CodeAnalysis;

namespace Sytazo.IxvaVex.PptAssistant.UI
{
    public partial class QrWindow
    {
        /// <summary>
        /// Each key must name a Storyboard in the window's resources; if one is missing, the Stop
        /// or Begin call on the null result throws.
        /// </summary>
        private readonly string HideContentStoryboardResourceKey = "StoryBoard.HideContent";
        private readonly string InitializeContentStoryboardResourceKey = "StoryBoard.InitializeContent";
        private readonly string ShowBiggerQrCodeImageStoryboardResourceKey = "StoryBoard.ShowBiggerQrCodeImage";
        private readonly string HideBiggerQrCodeImageStoryboardResourceKey = "StoryBoard.HideBiggerQrCodeImage";

        public QrWindow()
        {
            InitializeComponent();

            IsVisibleChanged += OnIsVisibleChanged;
        }


        public void Show(string qrFilePath)
        {
            QrCodeWindow.Opacity = 0.1;
            BiggerQrCodeGrid.Opacity = 0;
            // The path is passed to Uri, so it must be absolute, such as a full file path.
            QrCodeImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(qrFilePath));

            Show();
        }

        /// <summary>
        /// Stops the intro so it cannot keep raising opacity while the fade-out runs. The window is
        /// hidden only when the fade-out completes.
        /// </summary>
        public void HideContent()
        {
            ((Storyboard)Resources[InitializeContentStoryboardResourceKey]).Stop();
            ((Storyboard)Resources[HideContentStoryboardResourceKey]).Begin();
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            HideContent();
        }

        private void ContentGrid_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the click handled keeps it from bubbling to outer elements' mouse handlers.
            e.Handled = true;
        }

        /// <summary>
        /// 隐藏放大的二维码大图。
        /// </summary>
        private void OnHideBiggerQrCodeImageClick(object sender, MouseButtonEventArgs e)
        {
            ((Storyboard)Resources[ShowBiggerQrCodeImageStoryboardResourceKey]).Stop();
            ((Storyboard)Resources[HideBiggerQrCodeImageStoryboardResourceKey]).Begin();
            e.Handled = true;
        }

        /// <summary>
        /// 显示放大的二维码大图。
        /// </summary>
        private void OnShowBiggerQrCodeImageClick(object sender, MouseButtonEventArgs e)
        {
            ((Storyboard)Resources[HideBiggerQrCodeImageStoryboardResourceKey]).Stop();
            ((Storyboard)Resources[ShowBiggerQrCodeImageStoryboardResourceKey]).Begin();
        }

        [SuppressMessage("Reliability", "RS0030:Do not use banned APIs", Justification = "可以使用 sender、e 参数提供绑定")]
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((Storyboard)Resources[HideContentStoryboardResourceKey]).Stop();
            ((Storyboard)Resources[InitializeContentStoryboardResourceKey]).Stop();
            ((Storyboard)Resources[ShowBiggerQrCodeImageStoryboardResourceKey]).Stop();
            ((Storyboard)Resources[HideBiggerQrCodeImageStoryboardResourceKey]).Stop();
            // Runs on both showing and hiding, so a window hidden mid-animation reopens without
            // leftover animated values.
            ResetAnimationState();
            if (IsVisible)
            {
                ((Storyboard)Resources[InitializeContentStoryboardResourceKey]).Begin();
            }
        }

        private void StoryBoard_Initialize_OnCompleted(object sender, EventArgs e)
        {
            // Animated values take precedence over local ones, so the animations are cleared
            // before the final opacities below can take effect.
            ResetAnimationState();
            WindowView.Opacity = 1;
            QrCodeWindow.Opacity = 1;
            BiggerQrCodeGrid.Opacity = 0;
        }

        private void StoryBoard_HideContent_OnCompleted(object sender, EventArgs e)
        {
            ResetAnimationState();
            // These match the starting opacity that Show sets on QrCodeWindow. Hide then raises
            // IsVisibleChanged, which stops and resets the storyboards without starting any.
            WindowView.Opacity = 0.1;
            QrCodeWindow.Opacity = 0.1;
            BiggerQrCodeGrid.Opacity = 0;
            Hide();
        }

        private void StoryBoard_ShowBiggerQrCodeImage_OnCompleted(object sender, EventArgs e)
        {
            ResetAnimationState();
            WindowView.Opacity = 0;
            BiggerQrCodeGrid.Opacity = 1;
        }

        private void StoryBoard_HideBiggerQrCodeImage_OnCompleted(object sender, EventArgs e)
        {
            ResetAnimationState();
            WindowView.Opacity = 1;
            BiggerQrCodeGrid.Opacity = 0;
        }

        private void StoryBoard_BeatContent_OnCompleted(object sender, EventArgs e)
        {
            ResetAnimationState();
        }

        /// <summary>
        /// Passing null to BeginAnimation removes the animation on that property, so it returns to
        /// its local value.
        /// </summary>
        private void ResetAnimationState()
        {
            BeginAnimation(OpacityProperty, null);
            WindowView.BeginAnimation(OpacityProperty, null);
            BiggerQrCodeGrid.BeginAnimation(OpacityProperty, null);
            WindowView.BeginAnimation(RenderTransformProperty, null);
            BiggerQrCodeGrid.BeginAnimation(RenderTransformProperty, null);
        }
    }
}
