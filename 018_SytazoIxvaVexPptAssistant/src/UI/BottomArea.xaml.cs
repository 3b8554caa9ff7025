/*
 * Hosts the bottom toolbar of the slide show overlay and turns its button clicks into report
 * events and calls on the shared static commands in PptAssistantCommands. The pen and eraser
 * buttons switch modes on the first click; once that mode is current, a further click toggles that
 * mode's popup. Both popups, once opened, hook the host window's Deactivated event so they close
 * when the window loses focus. The container's bubbling button click closes whichever popup does
 * not belong to the clicked button, and four events forward their subscriptions straight to inner
 * buttons so the parent window can handle them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Sytazo.Escort;

namespace Sytazo.IxvaVex.PptAssistant.UI
{
    /// <summary>
    /// BottomToolbarArea.xaml 的交互逻辑
    /// </summary>
    public partial class BottomArea : UserControl
    {
        /// <summary>
        /// 底部工具栏：选择、ppt、橡皮、放大镜、内框、控制、分享等。
        /// </summary>
        public BottomArea()
        {
            InitializeComponent();
        }

        #region 事件

        /// <summary>
        /// 点击放大镜
        /// </summary>
        public event RoutedEventHandler MagnifierClick
        {
            // Subscriptions go directly onto the button's Click, so handlers see the button itself
            // as the sender, and removing a handler here removes it from the button.
            add => MagnifierButton.Click += value;
            remove => MagnifierButton.Click -= value;
        }

        public event RoutedEventHandler ControlClick
        {
            add => ControlButton.Click += value;
            remove => ControlButton.Click -= value;
        }

        public event RoutedEventHandler InnerBoardClick
        {
            add => InnerBoardButton.Click += value;
            remove => InnerBoardButton.Click -= value;
        }

        public event RoutedEventHandler CollapsedButtonClick
        {
            add => CollapsedButton.Click += value;
            remove => CollapsedButton.Click -= value;
        }

        /// <summary>
        /// 点击选择
        /// </summary>
        private void SelectButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Reports first, then switches to select mode, then brings the slide show window to
            // the front; a command that has not been assigned is skipped by the null-conditional
            // call.
            PptReporter.ReportEvent("PPT_BottomRegion_Select");
            PptAssistantCommands.GotoSelectMode?.Execute(null);
            PptAssistantCommands.SetCurrentSlideShowWindowForeground?.Execute(null);
        }

        /// <summary>
        /// 点击笔
        /// </summary>
        private void PenButton_OnClick(object sender, RoutedEventArgs e)
        {
            PptReporter.ReportEvent("PPT_BottomRegion_Pen");
            var viewModel = DataContext as MainViewModel;
            // A missing or non-MainViewModel DataContext counts as "not in pen mode", so the first
            // click always switches modes and only a click made while already in pen mode toggles
            // the colour popup.
            if (viewModel == null || viewModel.ControlPanelViewModel.PowerPointMode != PowerPointMode.Pen)
            {
                PptAssistantCommands.GotoPenMode?.Execute(null);
            }
            else
            {
                // 颜色盘
                ColorDiskPopup.IsOpen = !ColorDiskPopup.IsOpen;
            }
        }

        /// <summary>
        /// 点击橡皮
        /// </summary>
        private void EraserButton_OnClick(object sender, RoutedEventArgs e)
        {
            PptReporter.ReportEvent("PPT_BottomRegion_Rubber");
            var viewModel = DataContext as MainViewModel;
            // Same pattern as the pen button: the first click enters eraser mode, and later clicks
            // toggle the eraser popup.
            if (viewModel == null || viewModel.ControlPanelViewModel.PowerPointMode != PowerPointMode.Eraser)
            {
                PptAssistantCommands.GotoEraserMode?.Execute(null);
            }
            else
            {
                // 橡皮擦清除
                EraserPopup.IsOpen = !EraserPopup.IsOpen;
            }
        }

        /// <summary>
        /// 颜色盘打开
        /// </summary>
        private void ColorDiskPopup_OnOpened(object sender, EventArgs e)
        {
            var window = Window.GetWindow(this);
            if (window != null)
            {
                // Removing before adding keeps exactly one subscription however many times the
                // popup opens, so one deactivation runs the handler once.
                window.Deactivated -= Window_Deactivated;
                window.Deactivated += Window_Deactivated;
            }
            (Resources["ShowColorDiskStoryBoard"] as Storyboard)?.Begin();
        }

        /// <summary>
        /// 分享按钮点击事件处理
        /// </summary>
        private void ShareButton_OnClick(object sender, RoutedEventArgs e)
        {
            PptReporter.ReportEvent("PPT_BottomRegion_Share");
            PptAssistantCommands.Share?.Execute(null);
        }

        /// <summary>
        /// 放映退出按钮点击事件处理
        /// </summary>
        private void ExitButton_OnClick(object sender, RoutedEventArgs e)
        {
            // 从全屏批注切换到全屏录制时，橡皮力度栏也需关闭
            ColorDiskPopup.IsOpen = false;
            // Both popups are closed before the exit command runs, so neither is left open after
            // the show ends.
            EraserPopup.IsOpen = false;
            PptReporter.ReportEvent("PPT_BottomRegion_Exit");
            PptAssistantCommands.Exit?.Execute(null);
        }

        /// <summary>
        /// 内容感知按钮点击：在按钮上方显示当前页的感知结果
        /// </summary>
        private void PerceptionButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The button itself is the command argument, which lets the receiver place the
            // perception result relative to it.
            PptAssistantCommands.ShowPerceptionResult?.Execute(PerceptionButton);
        }

        private void EraserPopupPopup_OnOpened(object sender, EventArgs e)
        {
            var window = Window.GetWindow(this);
            if (window != null)
            {
                window.Deactivated -= Window_Deactivated;
                window.Deactivated += Window_Deactivated;
            }
            (Resources["ShowEraserPopupStoryBoard"] as Storyboard)?.Begin();
        }

        /// <summary>
        /// 选择切换时颜色盘取消
        /// </summary>
        private void Window_Deactivated(object? sender, EventArgs e)
        {
            // Closing both popups here also covers the case where only one was open, and the
            // handler then unsubscribes itself; the next popup opening subscribes it again.
            ColorDiskPopup.IsOpen = false;
            EraserPopup.IsOpen = false;
            var window = Window.GetWindow(this);
            if (window != null)
            {
                window.Deactivated -= Window_Deactivated;
            }
        }

        /// <summary>
        /// Receives clicks that bubble up from buttons inside the container. A click from PenButton
        /// leaves the colour popup as the pen handler just set it, and a click from EraserButton
        /// does the same for the eraser popup, so the toggle is not undone; a click on any other
        /// button closes both popups.
        /// </summary>
        private void MainBorder_OnButtonClick(object sender, RoutedEventArgs e)
        {
            // 修复无法批注 
            if (e.Source != PenButton)
            {
                ColorDiskPopup.IsOpen = false;
            }

            if (e.Source != EraserButton)
            {
                EraserPopup.IsOpen = false;
            }
        }

        #endregion
    }
}
