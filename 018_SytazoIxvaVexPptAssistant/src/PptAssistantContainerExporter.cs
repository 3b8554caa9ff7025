using dotnetCampus.Telescope;

namespace Sytazo.IxvaVex.PptAssistant;

/// <summary>
/// 声明一个空类型 PowerPointContainerExporter，使得生成 __AttributedTypesExport__ 可获得命名空间
/// </summary>
public sealed class PptAssistantContainerExporter;
