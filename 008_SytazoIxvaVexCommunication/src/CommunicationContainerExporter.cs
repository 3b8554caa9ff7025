namespace Sytazo.IxvaVex.Communication
{
    /// <summary>
    /// 导出方法调用的容器
    /// </summary>
    public sealed class CommunicationContainerExporter
    {
    }
}
