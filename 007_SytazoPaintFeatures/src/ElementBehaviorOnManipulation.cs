namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 表示对元素进行缩放或旋转过程中的额外行为
    /// </summary>
    public enum ElementBehaviorOnManipulation
    {
        /// <summary>
        /// 空特性
        /// </summary>
        None = 0,

        /// <summary>
        /// 执行元素的缩放或旋转
        /// </summary>
        ElementManipulation = 1,

        /// <summary>
        /// 执行画布的缩放或旋转
        /// </summary>
        SlideManipulation = 2,

        Mixed = 3,
    }
}
