namespace Sytazo.Paint.Inks.PointToGeometry
{
    /// <summary>
    /// 压力值到底层绘制缩放压力值转换接口
    /// </summary>
    public interface IPressureFactorToScaleConverter
    {
        /// <summary>
        /// 将数据的实际压力值转为用于底层绘制的缩放压力值
        /// </summary>
        /// <param name="stylusPointPressureFactor">实际数据压力值</param>
        /// <returns>用于底层绘制缩放压力值</returns>
        float PressureFactorToScalePressureFactor(float stylusPointPressureFactor);
    }
}
