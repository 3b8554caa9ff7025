/*
 * Defines the fixed set of eight pen colours and a brush built from each one. The two lists keep
 * the same order, so the same index in Colors and ColorBrushes refers to the same pen colour.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Sytazo.IxvaVex.PptAssistant;

/* PPT助手颜色表定义. */
public static class PenColorTable
{
    // R：255 G：18 B：0
    public static readonly Color Color1 = Color.FromRgb(255, 18, 0);

    // R：255 G：139 B：0
    public static readonly Color Color2 = Color.FromRgb(255, 139, 0);

    // R：51 G：30 B：181
    public static readonly Color Color3 = Color.FromRgb(51, 30, 181);

    // R：48 G：110 B：217
    public static readonly Color Color4 = Color.FromRgb(48, 110, 217);

    // R：48 G：108 B：1
    public static readonly Color Color5 = Color.FromRgb(48, 108, 1);

    // R：102 G：213 B：82
    public static readonly Color Color6 = Color.FromRgb(102, 213, 82);

    // R：255 G：255 B：255
    public static readonly Color Color7 = Color.FromRgb(255, 255, 255);

    // R：0 G：0 B：0
    public static readonly Color Color8 = Color.FromRgb(0, 0, 0);

    /// <summary>
    /// Each brush is built once from the matching colour above through the CreateFreezeBrush
    /// extension, which PenSettingViewModel also uses when it converts a colour into a brush.
    /// </summary>
    public static readonly SolidColorBrush Brush1 = Color1.CreateFreezeBrush();
    public static readonly SolidColorBrush Brush2 = Color2.CreateFreezeBrush();
    public static readonly SolidColorBrush Brush3 = Color3.CreateFreezeBrush();
    public static readonly SolidColorBrush Brush4 = Color4.CreateFreezeBrush();
    public static readonly SolidColorBrush Brush5 = Color5.CreateFreezeBrush();
    public static readonly SolidColorBrush Brush6 = Color6.CreateFreezeBrush();
    public static readonly SolidColorBrush Brush7 = Color7.CreateFreezeBrush();
    public static readonly SolidColorBrush Brush8 = Color8.CreateFreezeBrush();

    // 下面的颜色表用于笔色模式颜色选择下拉菜单.
    public static readonly IReadOnlyList<Color> Colors =
        new List<Color>
        {
            Color1, Color2, Color3, Color4, Color5, Color6, Color7, Color8
        };

    /// <summary>
    /// Listed in the same order as Colors, Brush1 to Brush8; index 0 here pairs with Color1 in
    /// Colors.
    /// </summary>
    public static readonly IReadOnlyList<Brush> ColorBrushes =
        new List<Brush>
        {
            Brush1, Brush2, Brush3, Brush4, Brush5, Brush6, Brush7, Brush8
        };
}
