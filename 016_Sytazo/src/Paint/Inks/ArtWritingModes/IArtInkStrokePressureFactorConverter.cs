using System.Collections.Generic;
using System.Windows.Input;

namespace Sytazo.Paint.Inks.ArtWritingModes
{
    /// <summary>
    /// 描述一个接口，用于定义数据转换逻辑
    /// <remarks>
    /// 主要用于转换虚拟压感画笔延迟相关的数据
    /// </remarks>
    /// </summary>
    public interface IArtInkStrokePressureFactorConverter
    {
        /// <summary>
        /// 将原来压力值转为中间压力值
        /// <remarks>
        /// 用于转换虚拟压感画笔延迟相关的数据
        /// </remarks>
        /// </summary>
        /// <param name="originPressureFactor">原来压力值</param>
        /// <returns>返回中间态压力值</returns>
        float ConvertPressureFactor(float originPressureFactor, IReadOnlyList<StylusPoint>? recentPoints = null);
    }
}
