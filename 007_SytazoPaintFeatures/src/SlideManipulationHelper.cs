/*
 * Attaches an optional SlideManipulationInfo to any DependencyObject through a private attached
 * property, reachable only through the static getter and setter below. Null is the default value.
 */
using System.Windows;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// <see cref="SlideManipulationHelper"/> 类型用于设置和获取<see cref="ManipulatorInfo.AssociatedObject"/>属性，调用<see cref="SetSlideManipulationInfo"/>设置值；调用<see cref="GetSlideManipulationInfo"/>获取值。
    /// 在<see cref="ISlideBehavior"/>的相关操作中，用于记录每个元素独立的偏移量或缩放值。
    /// </summary>
    public static class SlideManipulationHelper
    {
        private static readonly DependencyProperty SlideManipulationInfoProperty =
            DependencyProperty.RegisterAttached(
                "SlideManipulationInfo", typeof(SlideManipulationInfo), typeof(ManipulationGestureFilter),
                new PropertyMetadata(null));

        /// <summary>
        /// Passing null makes GetSlideManipulationInfo return null, the same result as never
        /// setting a value.
        /// </summary>
        public static void SetSlideManipulationInfo(
            DependencyObject element, [CanBeNull] SlideManipulationInfo value)
            => element.SetValue(SlideManipulationInfoProperty, value);

        [CanBeNull]
        public static SlideManipulationInfo GetSlideManipulationInfo(
            DependencyObject element)
            => (SlideManipulationInfo)element.GetValue(SlideManipulationInfoProperty);
    }
}
