using System.Collections.Generic;
using System.Windows.Ink;
using System.Windows.Media;

namespace Sytazo.Paint.Inks.HighPrecision.Erasing
{
    /// <summary>
    /// 擦除相关接口
    /// </summary>
    public interface IErasingTester
    {
        /// <summary>
        /// 表示擦除的实现依据
        /// </summary>
        /// <param name="stroke">擦除涂抹轨迹</param>
        ///<returns>
        ///被擦除的墨迹
        /// first:对应的墨迹是否被擦除
        /// second:被擦除的点段
        /// </returns>
        (bool, IEnumerable<Stroke>) EraseTest(Stroke stroke);

        (bool, Geometry) EraseTest(Geometry elementGeometry, Transform slideToElementTransfrom);

        /// <summary>
        /// Passed with in: a read-only reference, with no copy if the argument type is a struct.
        /// </summary>
        void Move(in EraserTouchEventArgs eraserTouchEventArgs);
    }
}
