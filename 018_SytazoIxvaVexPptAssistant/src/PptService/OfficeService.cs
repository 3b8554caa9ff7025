/*
 * PowerPoint service for desktop Office: it hands the application and tracer to the base class,
 * turns on thumbnails in the control panel, and reports PowerPointType.Office.
 */
using Sytazo.Diagnostics.Trace;
using Sytazo.IxvaVex.PptAssistant.Annotations;
using Microsoft.Office.Interop.PowerPoint;

namespace Sytazo.IxvaVex.PptAssistant.PptService
{
    class OfficeService : PptServiceBase
    {
        public OfficeService([NotNull] Application app, [NotNull] ILogTracer logTracer)
            : base(app, logTracer)
        {
            ViewModel.ControlPanelViewModel.IsThumbnailEnabled = true;
        }

        public override PowerPointType PowerPointType => PowerPointType.Office;
    }
}
