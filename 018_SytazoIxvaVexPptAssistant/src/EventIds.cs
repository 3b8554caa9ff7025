namespace Sytazo.IxvaVex.PptAssistant;

/// <summary>
/// 事件 ID。
/// </summary>
static class EventIds
{
    /// <summary>
    /// 进入 PPT 放映窗口时触发。
    /// </summary>
    public const string ShowBegin = "PPT_ShowBegin";

    /// <summary>
    /// 退出 PPT 放映窗口时触发。
    /// </summary>
    public const string ShowEnd = "PPT_ShowEnd";

    /// <summary>
    /// 点击 PPT 底栏分享按钮时触发。
    /// </summary>
    public const string BottomRegionShare = "PPT_BottomRegion_Share";

    /// <summary>
    /// 点击橡皮按钮时触发。
    /// </summary>
    public const string BottomRegionRubber = "PPT_BottomRegion_Rubber";

    /// <summary>
    /// 点击底栏“画笔”按钮时触发。
    /// </summary>
    public const string BottomRegionPen = "PPT_BottomRegion_Pen";

    /// <summary>
    /// 批注界面使用红笔时触发。
    /// </summary>
    public const string BottomRegionRedPen = "PPT_BottomRegion_RedPen";

    /// <summary>
    /// 批注界面使用蓝笔时触发。
    /// </summary>
    public const string BottomRegionBluePen = "PPT_BottomRegion_BluePen";

    /// <summary>
    /// 批注界面使用黑笔时触发。
    /// </summary>
    public const string BottomRegionBlackPen = "PPT_BottomRegion_BlackPen";

    /// <summary>
    /// 批注界面退出按钮时触发。
    /// </summary>
    public const string BottomRegionExit = "PPT_BottomRegion_Exit";

    /// <summary>
    /// 点击底栏“选择”按钮时触发。
    /// </summary>
    public const string BottomRegionSelect = "PPT_BottomRegion_Select";

    /// <summary>
    ///  点击底栏“编程框”按钮时触发。
    /// </summary>
    public const string BottomRegionOpenInnerBoard = "PPT_BottomRegion_OpenInnerBoard";

    /// <summary>
    ///  关闭编程框画板时触发。
    /// </summary>
    public const string BottomRegionCloseInnerBoard = "PPT_BottomRegion_CloseInnerBoard";

    /// <summary>
    /// 编程框画板点击上一页按钮触发。
    /// </summary>
    public const string InnerBoardPreviousPage = "PPT_InnerBoard_PreviousPage";

    /// <summary>
    /// 编程框画板点击下一页按钮触发。
    /// </summary>
    public const string InnerBoardNextPage = "PPT_InnerBoard_NextPage";

    /// <summary>
    /// 编程框画板点击添加新页面数按钮触发。
    /// </summary>
    public const string InnerBoardAddPage = "PPT_InnerBoard_AddPage";

    /// <summary>
    /// 编程框画板点击退出按钮触发。
    /// </summary>
    public const string InnerBoardExit = "PPT_InnerBoard_Exit";

    /// <summary>
    /// 手动放映状态，点击 PPT 画板上一页按钮时触发。
    /// </summary>
    public const string PreviousPage = "PPT_PreviousPage";

    /// <summary>
    /// 手动放映状态，点击 PPT 画板下一页按钮时触发。
    /// </summary>
    public const string NextPage = "PPT_NextPage";

    /// <summary>
    /// 手动放映状态，悬浮遥控器展开, 点击缩略页面时触发。
    /// </summary>
    public const string Thumbnail = "PPT_Thumbnail";

    /// <summary>
    /// 手动放映状态，悬浮遥控器展开，点击缩略页面时触发。实际只在 Office 2013 版本小窗默认展示的页面，
    /// 以兼容 Office 2013 的问题。
    /// </summary>
    public const string ThumbnailListBoxItem = "PPT_ThumbnailListBoxItem";

    /// <summary>
    /// 手势上一页。
    /// </summary>
    public const string GesturePreviousPage = "PPT_Gesture_PreviousPage";

    /// <summary>
    /// 手势下一页。
    /// </summary>
    public const string GestureNextPage = "PPT_Gesture_NextPage";

    /// <summary>
    /// 点击 PPT 底栏放大镜按钮时触发。
    /// </summary>
    public const string BottomRegionMagnifier = "PPT_BottomRegion_Magnifier";

    /// <summary>
    /// 放大窗口“不透明背景状态”触发次事件。
    /// </summary>
    public const string MagnifierNonTransparentState = "PPT_Magnifier_NonTransparentState";

    /// <summary>
    /// 放大窗口“透明背景状态”触发次事件。
    /// </summary>
    public const string MagnifierTransparentState = "PPT_Magnifier_TransparentState";

    /// <summary>
    /// 放大窗口移动触发次事件。
    /// </summary>
    public const string MagnifierMove = "PPT_Magnifier_Move";

    /// <summary>
    /// 放大窗口缩放边框触发次事件。
    /// </summary>
    public const string MagnifierScaleFrame = "PPT_Magnifier_ScaleFrame";

    /// <summary>
    /// 放大窗口缩放内容触发次事件。
    /// </summary>
    public const string MagnifierScaleContent = "PPT_Magnifier_ScaleContent";

    /// <summary>
    /// 放大窗口关闭按钮触发次事件。
    /// </summary>
    public const string MagnifierExit = "PPT_Magnifier_Exit";

    /// <summary>
    /// SIA启动模块：用于上报“展开PPT助手二维码界面”按钮点击时上报。
    /// </summary>
    public const string SIAStartPPTBottomRegion = "SIA_Start_PPT_BottomRegion";
}
