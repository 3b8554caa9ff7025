using System;

namespace Sytazo.IxvaVex.PptAssistant.Annotations;

/// <summary>
/// For code analysis only: the value is possibly null.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
                AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event)]
public sealed class CanBeNullAttribute : Attribute
{
}
