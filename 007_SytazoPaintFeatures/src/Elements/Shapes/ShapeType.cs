using System.Diagnostics.CodeAnalysis;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    /// <summary>
    /// 图形类型，一般不再扩展这个类型
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum ShapeType
    {
        
        /// <summary>
        /// 未知类型
        /// </summary>
        UnKnown = 0,
        Unknown = UnKnown,

        /// <summary>
        /// 直线
        /// </summary>
        Line,

        /// <summary>
        /// 箭头尾部直线
        /// </summary>
        LineArrowEnd,

        /// <summary>
        /// 箭头首尾直线
        /// </summary>
        LineArrowStartEnd,

        /// <summary>
        /// 虚线
        /// </summary>
        DashLine,

        /// <summary>
        /// 矩形
        /// </summary>
        Rectangle,

        /// <summary>
        /// 圆角矩形
        /// </summary>
        RoundRectangle,

        /// <summary>
        /// 描边矩形
        /// </summary>
        RectangleMark,

        /// <summary>
        /// 圆形
        /// </summary>
        Circle,
        
        /// <summary>
        /// 扇形
        /// </summary>
        Fan,
        
        /// <summary>
        /// 太阳
        /// </summary>
        Sun,
        
        /// <summary>
        /// 月亮
        /// </summary>
        Moon,

        /// <summary>
        /// 三角形
        /// </summary>
        Triangle,

        /// <summary>
        /// 直角三角形
        /// </summary>
        RightTriangle,

        /// <summary>
        /// 平行四边形
        /// </summary>
        Rhomboid,

        /// <summary>
        /// 菱形
        /// </summary>
        Rhombus,

        /// <summary>
        /// 曲边菱形
        /// </summary>
        CurveRhombus,

        /// <summary>
        /// 多边形
        /// </summary>
        Polygon,

        /// <summary>
        /// 梯形
        /// </summary>
        Trapezoid,

        /// <summary>
        /// 箭头尾部短直线
        /// </summary>
        ArrowEnd,

        /// <summary>
        /// 箭头首尾短直线
        /// </summary>
        ArrowStartEnd,

        /// <summary>
        /// 燕尾箭头
        /// </summary>
        ArrowSwallow,

        /// <summary>
        /// 曲线箭头
        /// </summary>
        CurveArrow,

        /// <summary>
        /// 单椭圆气泡
        /// </summary>
        CircleBubble,

        /// <summary>
        /// 单圆角矩形矩形
        /// </summary>
        RectangleBubble,

        /// <summary>
        /// 五角星
        /// </summary>
        Star,

        /// <summary>
        /// 大括号
        /// </summary>
        Brace,

        /// <summary>
        /// 中括号
        /// </summary>
        Bracket,

        /// <summary>
        /// 旗帜图标
        /// </summary>
        Flag,

        /// <summary>
        /// 自由曲线
        /// </summary>
        FreeLine,

        /// <summary>
        /// 自由图形
        /// </summary>
        FreeShape,

        /// <summary>
        /// 心形
        /// </summary>
        Love,

        /// <summary>
        /// 云图
        /// </summary>
        Cloud,

        /// <summary>
        /// 炸弹
        /// </summary>
        Bomb,

        /// <summary>
        /// 雷电
        /// </summary>
        Thunder,

        /// <summary>
        /// 气泡提示
        /// </summary>
        Bubble,

        /// <summary>
        /// 火焰
        /// </summary>
        Fire,

        /// <summary>
        /// 笑脸
        /// </summary>
        SmilingFace,

        /// <summary>
        /// 奖牌
        /// </summary>
        Medal,

        /// <summary>
        /// 叠加卷轴
        /// </summary>
        Scroll,

        /// <summary>
        /// 立体旗帜
        /// </summary>
        Banner,

        /// <summary>
        /// 回旋箭头
        /// </summary>
        RotationArrow,

        /// <summary>
        /// 贝塞尔线条
        /// </summary>
        BezierLine,

        /// <summary>
        /// 箭头的贝塞尔线条
        /// </summary>
        BezierLineArrowEnd
    }
}
