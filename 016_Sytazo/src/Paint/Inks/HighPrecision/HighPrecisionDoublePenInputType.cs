using System.ComponentModel;

namespace Sytazo.Paint.Inks.HighPrecision
{
    /// <summary>
    /// 高精度笔类型
    /// </summary>
    public enum HighPrecisionDoublePenInputType
    {
        /// <summary>
        /// MissingProperties is -1, so Unknown is 0 and the default, and Finger through LargeObject
        /// are 1 to 5. The Description text is the label.
        /// </summary>
        [Description("不支持")]
        MissingProperties = -1,

        /// <summary>
        /// 未知类型
        /// </summary>
        [Description("未知")]
        Unknown,

        /// <summary>
        /// 手指
        /// </summary>
        [Description("手指")]
        Finger,

        /// <summary>
        /// 细笔
        /// </summary>
        [Description("细笔")]
        ThinPen,

        /// <summary>
        /// 粗笔
        /// </summary>
        [Description("粗笔")]
        ThickPen,

        /// <summary>
        /// 硬件笔模拟出来的压感笔
        /// </summary>
        [Description("模拟压感")]
        SimulatePressure,

        /// <summary>
        /// 通过面积判断出的笔类型
        /// </summary>
        [Description("大物体")]
        LargeObject
    }
}
