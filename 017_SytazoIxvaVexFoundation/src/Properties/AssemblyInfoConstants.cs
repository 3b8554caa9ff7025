using System.Reflection;

namespace Sytazo.IxvaVex.Foundation.Properties
{
    /// <summary>
    /// Assembly 信息类
    /// </summary>
    public static class AssemblyInfoConstants
    {
        /// <summary>
        /// 应用程序信息
        /// 默认使用该类型所在的程序集，请确保该类型所在的 Assembly 包含了代码中的属性。
        /// </summary>
        public static readonly IAppInfo AppInfo = new AppInfo(Assembly.GetEntryAssembly());

        /// <summary>
        /// Reads the ProductFamily attribute from the entry assembly.
        /// </summary>
        public static string ProductFamily => AppInfo["ProductFamily"];

        public static string ProductName => AppInfo.ProductName;
    }
}
