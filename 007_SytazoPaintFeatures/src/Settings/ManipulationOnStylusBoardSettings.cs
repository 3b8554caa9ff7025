using System;
using System.Windows;
using System.Windows.Input;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Features.Settings
{
    /// <summary>
    /// 板子上的操控配置
    /// </summary>
    public class ManipulationOnStylusBoardSettings : BoardSettings
    {
        /// <summary>
        /// 是否要进行手指操作
        /// </summary>
        public Func<Slide, IInputElement, StylusDownEventArgs, bool> CanManipulationFunc { get; set; } =
            (_, _, _) => true;
    }
}
