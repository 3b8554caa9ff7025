/*
 * Defines an attribute, usable on any target, that attaches a description string to the item it
 * marks.
 */
using System;

namespace Sytazo.IxvaVex.PptAssistant;

/// <summary>
/// 为签名上的值附加消息特性
/// </summary>
[AttributeUsage(AttributeTargets.All)]
public class AttachedMessageAttribute : Attribute
{
    public AttachedMessageAttribute()
    {
    }

    public AttachedMessageAttribute(string description)
    {
        Description = description ?? string.Empty;
    }

    public string Description { get; set; }
}
