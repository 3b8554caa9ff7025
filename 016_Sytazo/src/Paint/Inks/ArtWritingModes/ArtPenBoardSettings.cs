/*
 * Holds per-board settings for the art pen: whether pressure is forced on, the tip and stroke
 * pressure objects, and the limits and proportions that the renderer reads when it tries to join a
 * new stroke to the previous one.
 */
namespace Sytazo.Paint.Inks.ArtWritingModes;

public class ArtPenBoardSettings : Sytazo.Paint.Framework.Settings.BoardSettings
{
    public bool EnableForcePressure { get; set; } = false;

    public IArtDynamicInkTipPressureFactorProvider TipPressureFactorProvider { get; set; } = new DefaultDynamicInkTipPressureFactorProvider();

    public IArtInkStrokePressureFactorConverter StrokePressureFactorConverter { get; set; } = new DefaultArtPressureFactorConverter();

    public SeamlessWritingSettings SeamlessWritingSettings { get; set; } = new SeamlessWritingSettings();
}

public class SeamlessWritingSettings
{
    public int MaxLastTwoInkTimestamp { get; set; } = 1000;

    public double MaxDeltaX { get; set; } = 50;

    public double MaxSeamlessLength { get; set; } = 100;

    public int AddedPointCount { get; set; } = 9;

    public double? 要求的斜率 { get; set; }

    /// <summary>
    /// When set, replaces the computed empty space, which is otherwise the gap length divided by
    /// 连笔长度比例.
    /// </summary>
    public double? 空距 { get; set; } = null;

    public double 连笔长度比例 { get; set; } = 10;

    public float InitPressureFactor { get; set; } = 0.3f;

    public double 连笔前后比例 { get; set; } = 0.5;
}
