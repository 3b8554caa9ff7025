using System.Windows;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 设置富本编辑器相对于图形形状的位置信息
    /// </summary>
    /// <param name="shapeSize">图形形状的宽高尺寸</param>
    /// <returns>图形形状和编辑器的位置关系结果</returns>
    public delegate TextEditorLocationInfoSetResult TextEditorLocationInfoSetter(Size shapeSize);
}
