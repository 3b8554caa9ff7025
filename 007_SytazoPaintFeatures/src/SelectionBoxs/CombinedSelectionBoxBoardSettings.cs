/*
 * Holds the border and background brushes for the combined selection box. Each brush has a
 * nullable backing field. Until a non-null brush is assigned, the property falls back to a shared
 * default brush from BrushCreator, so readers never get null.
 */
using System;
using System.Windows.Media;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Windows.Media;
using Sytazo.Diagnostics.Annotations;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    /// <summary>
    /// 批注界面设置类[属性设置弹出框]
    /// </summary>
    public class CombinedSelectionBoxBoardSettings : BoardSettings
    {
        /// <summary>
        /// 属性设置边框颜色字段[C#默认成员变量以"_"开头，接着小驼峰命名法]    (为空就是无边框)
        /// </summary>
        [CanBeNull]
        private Brush _borderBrush;

        /// <summary>
        /// 属性设置背景颜色字段[C#默认成员变量以"_"开头，接着小驼峰命名法]    (为空就是无背景颜色)
        /// </summary>
        [CanBeNull]
        private Brush _background;

        /// <summary>
        /// 默认边框颜色
        /// </summary>
        internal static Brush DefaultCombinedSelectionBoxBorderBrush => BrushCreator.GetOrCreate("#0085CD");
        /// <summary>
        /// 默认背景颜色
        /// </summary>
        internal static Brush DefaultCombinedSelectionBoxBackground => BrushCreator.GetOrCreate("#7F6DBA44");

        /// <summary>
        /// 属性设置外边框颜色属性（未设置时返回默认颜色，设置为空时抛出异常）
        /// </summary>
        [NotNull]
        public Brush BorderBrush
        {
            // An unset field yields the default brush, which is looked up through
            // BrushCreator.GetOrCreate on every read rather than cached in the field.
            get => _borderBrush ?? DefaultCombinedSelectionBoxBorderBrush;
            // Rejecting null keeps the NotNull contract, so once a brush is assigned this setter
            // cannot return the property to the default.
            set => _borderBrush = value ?? throw new ArgumentNullException(@"BorderBrush不能为空");
        }

        /// <summary>
        /// 属性设置背景颜色属性（未设置时返回默认颜色，设置为空时抛出异常）
        /// </summary>
        [NotNull]
        public Brush Background
        {
            // Falls back the same way as BorderBrush.
            get => _background ?? DefaultCombinedSelectionBoxBackground;
            // As with BorderBrush, null throws.
            set => _background = value ?? throw new ArgumentNullException(@"Background不能为空");
        }
    }
}
