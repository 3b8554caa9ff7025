namespace Sytazo.Paint.Inks.HighPrecision.Inking
{
    /// <summary>
    /// Second stage: takes the intermediate value from IArtInkStrokePressureFactorConverter and
    /// returns the actual pressure.
    /// </summary>
    public interface IDynamicPressureFactorConverter
    {
        /// <summary>
        /// 将作为中间态的压力值转为实际的压力值
        /// <remarks>
        /// 充当中间环节，屏蔽压感笔（硬件/虚拟）压感值的端差异
        /// </remarks>
        /// </summary>
        /// <param name="originPressureFactor">中间态的压力值</param>
        /// <returns>输出压力值（实际值）</returns>
        float ConvertPressureFactor(float originPressureFactor);
    }
}
