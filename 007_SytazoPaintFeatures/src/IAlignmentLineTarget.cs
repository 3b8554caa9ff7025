using System.Collections.Generic;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 作为辅助线目标
    /// </summary>
    public interface IAlignmentLineTarget
    {
        /// <summary>
        /// 获取辅助线集合
        /// </summary>
        IEnumerable<AlignmentLine> GetAlignmentLines(AlignerBase aligner);
    }
}
