using System.Collections.Generic;

namespace Sytazo.Paint.Features
{
    /// <summary>
    /// 作为辅助线来源
    /// </summary>
    public interface IAlignmentLineSource
    {
        /// <summary>
        /// 获取辅助线集合
        /// </summary>
        IEnumerable<AlignmentLine> GetAlignmentLines(AlignerBase aligner);
    }
}
