namespace Sytazo.IxvaVex.UI
{
	/// <summary>
	/// 导出向其他服务提供的能力。
	/// </summary>
	public sealed class UIContainerExporter
	{
	}
}
