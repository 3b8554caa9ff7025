/*
 * Color picker that raises the bubbling ColorSelected routed event with the board's current ink
 * color as old value and the clicked list color as new value. On load it selects the list entry
 * equal to the board's InkColor, or clears the selection if none matches, so CurrentColor follows
 * the board. The board setting itself is not written here; handlers of the event receive the
 * change.
 */
using System;
using System.ComponentModel;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Settings;
using Sytazo.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using Sytazo.Paint.Framework.Settings;
using System.Collections.Generic;

namespace Sytazo.Norvavan.PhotoShows
{
    /// <summary>
    /// 笔颜色选择控件
    /// </summary>
    public partial class PenColorSelectionView
    {
        /// <summary>
        /// 定义的颜色改变冒泡事件
        /// </summary>
        public static readonly RoutedEvent ColorSelectedEvent =
            EventManager.RegisterRoutedEvent("ColorSelected", RoutingStrategy.Bubble, typeof(ValueChangedRoutedEventHandler<Color>), typeof(PenColorSelectionView));

        /// <summary>
        /// 颜色改变冒泡事件
        /// </summary>
        [Category("Behavior")]
        public event ValueChangedRoutedEventHandler<Color> ColorSelected
        {
            add => AddHandler(ColorSelectedEvent, value);
            remove => RemoveHandler(ColorSelectedEvent, value);
        }

        /// <summary>
        /// 控件关联的画布模型
        /// </summary>
        public Board Board { get; set; }

        /// <summary>
        /// 当前的颜色
        /// </summary>
        public Color CurrentColor => ColorListBox.SelectedItem is Color selected ? selected : default;

        public PenColorSelectionView()
        {
            InitializeComponent();
            // Board must be assigned before Loaded fires, or nothing is preselected.
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // 关联的画布模型不为空，获取当前颜色，并判断有没有相对应的颜色
            if (Board is { } board)
            {
                var settings = board.GetSettings<InkBoardSettings>();
                var color = settings.InkColor;

                // Only an ItemsSource implementing IList<Color> is matched; any other source
                // leaves the selection as it was.
                if (ColorListBox.ItemsSource is IList<Color> colors)
                {
                    if (colors.Contains(color))
                    {
                        // 都有找到了，就相当于设置关联成功，显示当前的颜色
                        ColorListBox.SelectedItem = settings.InkColor;
                    }
                    else
                    {
                        // 没有找到相匹配的颜色，不作为
                        ColorListBox.SelectedIndex = -1;
                    }
                }
            }
        }

        // 用户点击颜色列表的子项时
        private void ListBoxItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // 获取数据的颜色
            var newColor = (Color)((FrameworkElement)sender).DataContext;
            // The clicked item's DataContext must be a Color, or the cast throws.
            RaiseColorChanged(newColor);
        }

        private void RaiseColorChanged(Color newColor)
        {
            // 获取画布设置中的颜色
            var color = Board?.GetSettings<InkBoardSettings>().InkColor ?? default;

            // 仅当两者不相等时，才触发冒泡事件
            if (newColor != default && color != newColor)
            {
                // 冒泡父控件
                RaiseEvent(new ValueChangedRoutedEventArgs<Color>(ColorSelectedEvent, color, newColor));
            }
        }
    }
}
