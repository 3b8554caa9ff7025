using Sytazo.Diagnostics.Trace;
using Sytazo.IxvaVex.PptAssistant.Annotations;
using Microsoft.Office.Interop.PowerPoint;

namespace Sytazo.IxvaVex.PptAssistant.PptService
{
    /// <summary>
    /// WPS Presentation, reached through the same PowerPoint COM interface; thumbnails stay off.
    /// </summary>
    class WpsService : PptServiceBase
    {
        public WpsService([NotNull] Application app, [NotNull] ILogTracer logTracer)
            : base(app, logTracer)
        {
        }

        public override PowerPointType PowerPointType => PowerPointType.Wps;
    }
}
