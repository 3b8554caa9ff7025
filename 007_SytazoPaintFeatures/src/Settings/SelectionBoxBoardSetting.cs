using System;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Settings;
using Sytazo.Paint.Framework.SelectionBoxs;

namespace Sytazo.Paint.Features.Settings
{
    /// <summary>
    /// 选择框板子配置
    /// </summary>
    public class SelectionBoxBoardSetting : BoardSettings
    {
        /// <summary>
        /// 是否启用手势操作
        /// </summary>
        public bool EnableManipulation { get; set; } = true;

        /// <summary>
        /// 拖拽时的模式操作器构造器
        /// </summary>
        public Func<IModeDragOperation> DragModeOperationCreator { get; set; } =
            () => new DisplayDragElementModeOperation(false);
    }
}
