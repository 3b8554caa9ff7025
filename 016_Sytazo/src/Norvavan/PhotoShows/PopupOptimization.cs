namespace Sytazo.Norvavan.PhotoShows;

// 弹出窗的优化措施。可能会对摆放位置进行一定的修改。

class PopupOptimization
{
    /// <summary>
    /// 自定义对齐方式。会对 PlacementMode 的四个值 Left/Right/Top/Bottom 的 Start/Center/End 进行处理
    /// </summary>
    public AlignType? AlignType { get; set; }

    /// <summary>相对坐标</summary>
    public double RelativeOffset { get; set; }

    /// <summary>是否智能调整，如果标识为 true，则当窗口在左右出现屏幕范围时会进行智能调整上下处理，确保窗口不超出屏幕。</summary>
    public bool IsSmartlyAdjust { get; set; }
}
