/*
 * Payload carrying a list of annotation positions for a position update notice.
 */
using System.Collections.Generic;

namespace Sytazo.Norvavan.PhotoShows
{
    public class UpdateAnnotationPositionInfo : NotifyInfo
    {
        public IList<AnnotationPositionInfo> AnnotationPositions { get; set; }
    }
}
