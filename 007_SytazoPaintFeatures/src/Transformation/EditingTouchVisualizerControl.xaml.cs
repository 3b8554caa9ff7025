/*
 * Shows a touch marker that is positioned through a translate transform and revealed by a
 * storyboard from the control's resources; Show starts that animation, Close stops it, and once it
 * finishes the WaitEnough callback runs.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Sytazo.Paint.Features.Transformation
{
    public partial class BoardMenuTouchVisualizerControl : UserControl
    {
        private Point _position;

        private readonly Storyboard _showStoryboard;
        
        public BoardMenuTouchVisualizerControl()
        {
            this.InitializeComponent();
            // Seeds the cached position from the transform's initial values, so Position reads
            // correctly before it is first assigned.
            _position = new Point(PositionTransform.X, PositionTransform.Y);
            _showStoryboard = (Storyboard)base.FindResource("ShowStoryboard");
        }

        internal Point Position
        {
            get => _position;
            set
            {
                PositionTransform.X = value.X;
                PositionTransform.Y = value.Y;
                _position = value;
            }
        }

        internal void Show()
        {
            _showStoryboard.Begin();
        }

        internal void Close()
        {
            _showStoryboard.Stop();
        }

        /// <summary>
        /// 显示动画播放完成后调用
        /// </summary>
        internal Action WaitEnough { get; set; }
        
        private void ShowStoryboard_Completed(object sender, EventArgs e)
        {
            WaitEnough?.Invoke();
        }
    }
}
