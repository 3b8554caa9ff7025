using System;

namespace Sytazo.IxvaVex.PptAssistant.Annotations;

/// <summary>
/// For code analysis only: the value is never null.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
                AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event)]
public sealed class NotNullAttribute : Attribute
{
}
