/*
 * Exposes the WPF ContentControl that serves as the measure frame of a 3D geometry element.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace Sytazo.Paint.Features.Elements.Geometry3D
{
    public interface IGeometry3DMeasureFrame
    {
        /// <summary>
        /// 获取衡量框
        /// </summary>
        ContentControl MeasureFrame { get; }
    }
}
