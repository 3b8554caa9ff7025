/*
 * Attaches to the running PowerPoint.Application COM object and wraps it in a WpsService when its
 * install path is recognised as WPS, or an OfficeService otherwise. It also disposes a service
 * once no PowerPoint process exists or the service has no open presentations.
 */
using Sytazo.Diagnostics.Trace;
using Sytazo.IxvaVex.PptAssistant.Helper;
using Microsoft.Office.Interop.PowerPoint;
using Application = Microsoft.Office.Interop.PowerPoint.Application;

namespace Sytazo.IxvaVex.PptAssistant.PptService
{
    /// <summary>
    /// PPT服务工厂
    /// </summary>
    internal static class ServiceFactory
    {
        /// <summary>创建PPT服务。</summary>
        public static bool TryCreateService(ILogTracer log, out IPptService? pptService)
        {
            // A tracer is built when the caller passes null.
            log ??= Tracer.BuildLogTracer("CreateService");
            IPptService? service = null;
            SyntacticSugar.IgnoreException(log, () =>
            {
                object? obj = MarshalEx.GetActiveObject("PowerPoint.Application");
                // If nothing is registered or the object is not a PowerPoint Application, service
                // stays null and the method returns false.
                if (obj is not Application application) return;
                // Path and version are recorded before the service type is chosen from the same
                // path.
                PptVersionManager.UpdatePptApplicationInfo(application.Path, application.Version);
                log.Info($"版本信息：({application.Path})-({application.Version}) appHash={System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(application)}.");
                if (PptVersionManager.IsWpsPath(application.Path))
                {
                    service = new WpsService(application, log);
                    log.Info("WpsService已创建.");
                    return;
                }

                service = new OfficeService(application, log);
                log.Info("OfficeService已创建.");
            });
            pptService = service;
            return service != null;
        }

        /// <summary>清理无效的演示服务。</summary>
        public static void ClearInvalidPptService(IPptService? pptService, ILogTracer? logTracer)
        {
            logTracer ??= Tracer.BuildLogTracer("ClearInvalidPptService");
            SyntacticSugar.IgnoreException(logTracer, () =>
            {
                // Null or already disposed services are left alone, so repeated calls do nothing.
                if (pptService == null || pptService.IsDisposed) return;
                if (!ProcessHelper.HasPowerPointProcess())
                {
                    logTracer.Info($"PPT已经不存在了，清理PPT服务。");
                    pptService.Dispose();
                    return;
                }

                // Only reached while a PowerPoint process exists. A service whose application
                // reports no presentations is disposed.
                if (pptService.IsEmptyService && ProcessHelper.HasPowerPointProcess())
                {
                    logTracer.Info($"PPT进程存在，且服务未关联到放映的演示文档，清理PPT服务。");
                    pptService.Dispose();
                }
            });
        }
    }
}
