/*
 * A templatable WPF corner control for the combined selection box. It exposes thumb height, thumb
 * width and sizing type as dependency properties, so styles, templates and bindings can set them.
 * Thumb height and width default to 10.0, and the sizing type defaults to SizingType.LeftTop. It
 * also supplies its own automation peer.
 */
using System.Windows;
using System.Windows.Controls;
using Sytazo.Paint.Framework.Automation.Peers;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// 组合选择框的角控件
    /// </summary>
    public class CombinedSelectionBoxCorner : Control
    {
        /// <summary>
        /// The registered name comes from nameof on the wrapper, so XAML and bindings must use the
        /// spelling ThumbHeitht. The default must be a double literal, because WPF rejects metadata
        /// defaults that don't match typeof(double).
        /// </summary>
        public static readonly DependencyProperty ThumbHeithtProperty = DependencyProperty.Register(
            nameof(ThumbHeitht), typeof(double), typeof(CombinedSelectionBoxCorner), new PropertyMetadata(10.0));

        public static readonly DependencyProperty ThumbWidthProperty = DependencyProperty.Register(
            nameof(ThumbWidth), typeof(double), typeof(CombinedSelectionBoxCorner), new PropertyMetadata(10.0));

        /// <summary>
        /// Every instance starts as LeftTop, so each of the other corners needs its value set
        /// explicitly.
        /// </summary>
        public static readonly DependencyProperty SizingTypeProperty = DependencyProperty.Register(
            nameof(SizingType), typeof(SizingType), typeof(CombinedSelectionBoxCorner), new PropertyMetadata(SizingType.LeftTop));

        /// <summary>
        /// 角内图标的高度
        /// </summary>
        public double ThumbHeitht
        {
            // WPF bindings and styles call GetValue/SetValue directly, so logic added to these
            // wrappers would be skipped on those paths.
            get => (double) GetValue(ThumbHeithtProperty);
            set => SetValue(ThumbHeithtProperty, value);
        }

        /// <summary>
        /// 角内图标的宽度
        /// </summary>
        public double ThumbWidth
        {
            get => (double) GetValue(ThumbWidthProperty);
            set => SetValue(ThumbWidthProperty, value);
        }

        /// <summary>
        /// 角的操作类型
        /// </summary>
        public SizingType SizingType
        {
            get => (SizingType) GetValue(SizingTypeProperty);
            set => SetValue(SizingTypeProperty, value);
        }

        /// <summary>
        /// Replaces the default peer with SelectionBoxCornerAutomationPeer, passing the control's
        /// Name as it stands when the peer is created.
        /// </summary>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new SelectionBoxCornerAutomationPeer(this, base.Name);
        }
    }
}
