/*
 * Lists, from compile-time scanning, the startup task types. Each is listed with its
 * StartupTaskAttribute ordering data and a lambda that creates it. The startup manager can then
 * order the tasks and create them through these lambdas.
 */
using dotnetCampus.ApplicationStartupManager;
using dotnetCampus.ApplicationStartupManager.Attributed;
using dotnetCampus.Telescope;

#nullable enable

namespace dotnetCampus.Telescope
{
    /// <summary>
    /// 导出类型。
    /// 基于编译时扫描实现的导出类型数据。
    /// </summary>
    public class __AttributedTypesExport__ : ICompileTimeAttributedTypesExporter<
Sytazo.IxvaVex.Api.StartupTaskFramework.StartupTask, StartupTaskAttribute>
    {
/// <summary>
/// Implemented explicitly, so it can be called only through the ICompileTimeAttributedTypesExporter
/// interface.
/// </summary>
AttributedTypeMetadata<Sytazo.IxvaVex.Api.StartupTaskFramework.StartupTask, StartupTaskAttribute>[] ICompileTimeAttributedTypesExporter<
Sytazo.IxvaVex.Api.StartupTaskFramework.StartupTask, StartupTaskAttribute>.ExportAttributeTypes()
        {
            // A new array of six entries is built on each call. The BeforeTasks and AfterTasks
            // strings name other tasks, such as Foundation, CoreUI, AppReady and StartupCompleted.
            // CollectionStartup uses AfterTaskList to name both EABasicInfoStartup and LogStartup,
            // and LogStartup names EABasicInfoStartup. ContainerStartup and EABasicInfoStartup
            // name only Foundation.
            return new AttributedTypeMetadata<Sytazo.IxvaVex.Api.StartupTaskFramework.StartupTask, StartupTaskAttribute>[]
            {
                new AttributedTypeMetadata<Sytazo.IxvaVex.Api.StartupTaskFramework.StartupTask, StartupTaskAttribute>(typeof(global::Sytazo.IxvaVex.Foundation.Startup.AutoUpdaterStartup), new StartupTaskAttribute{ BeforeTasks = "StartupCompleted", AfterTasks = "AppReady" }, () => new global::Sytazo.IxvaVex.Foundation.Startup.AutoUpdaterStartup()),
                new AttributedTypeMetadata<Sytazo.IxvaVex.Api.StartupTaskFramework.StartupTask, StartupTaskAttribute>(typeof(global::Sytazo.IxvaVex.Foundation.CollectionStartup), new StartupTaskAttribute{ BeforeTasks = "Foundation",AfterTaskList = new string[] { "EABasicInfoStartup","LogStartup" }}, () => new global::Sytazo.IxvaVex.Foundation.CollectionStartup()),
                new AttributedTypeMetadata<Sytazo.IxvaVex.Api.StartupTaskFramework.StartupTask, StartupTaskAttribute>(typeof(global::Sytazo.IxvaVex.Foundation.ContainerStartup), new StartupTaskAttribute{ BeforeTasks = "Foundation" }, () => new global::Sytazo.IxvaVex.Foundation.ContainerStartup()),
                new AttributedTypeMetadata<Sytazo.IxvaVex.Api.StartupTaskFramework.StartupTask, StartupTaskAttribute>(typeof(global::Sytazo.IxvaVex.Foundation.EABasicInfoStartup), new StartupTaskAttribute{ BeforeTasks = "Foundation" }, () => new global::Sytazo.IxvaVex.Foundation.EABasicInfoStartup()),
                new AttributedTypeMetadata<Sytazo.IxvaVex.Api.StartupTaskFramework.StartupTask, StartupTaskAttribute>(typeof(global::Sytazo.IxvaVex.Foundation.Startup.GuardStartup), new StartupTaskAttribute{ BeforeTasks = "CoreUI", AfterTasks = "Foundation" }, () => new global::Sytazo.IxvaVex.Foundation.Startup.GuardStartup()),
                new AttributedTypeMetadata<Sytazo.IxvaVex.Api.StartupTaskFramework.StartupTask, StartupTaskAttribute>(typeof(global::Sytazo.IxvaVex.Foundation.LogStartup), new StartupTaskAttribute{ BeforeTasks = "Foundation",AfterTasks = "EABasicInfoStartup" }, () => new global::Sytazo.IxvaVex.Foundation.LogStartup()),
            };
        }
    }
}
