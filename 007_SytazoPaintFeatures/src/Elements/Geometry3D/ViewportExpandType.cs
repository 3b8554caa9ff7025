namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    /// <summary>
    /// 视口的展开方式（以整数保存）。
    /// </summary>
    public static class ViewportExpandType
    {
        /// <summary>
        /// 未展开。
        /// </summary>
        public const int None = 0;
    }
}
