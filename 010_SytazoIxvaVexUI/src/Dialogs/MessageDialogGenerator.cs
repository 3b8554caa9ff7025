/*
 * Builds message-dialog content: both overloads wrap their arguments in a new NotificationContent,
 * one taking a text detail and an optional tooltip, the other taking any UIElement as the detail,
 * with minimum sizes passed through unchanged.
 */
using System.Windows;
using Sytazo.IxvaVex.UI.Controls;

namespace Sytazo.IxvaVex.UI.Dialogs;

/// <summary>
/// 消息对话框构造器
/// </summary>
public class MessageDialogGenerator : IMessageDialogGenerator
{
    /// <inheritdoc cref="IMessageDialogGenerator.GenerateContent(string, string, int, int, string)"/>
    public object GenerateContent(string content, string detail, int minHight = 0, int minWith = 0, string toolTip = null)
    {
        return new NotificationContent(content, detail, minHight, minWith, toolTip);
    }

    /// <inheritdoc cref="IMessageDialogGenerator.GenerateContent(string, UIElement, int, int)"/>
    public object GenerateContent(string content, UIElement detail, int minHight = 0, int minWith = 0)
    {
        return new NotificationContent(content, detail, minHight, minWith);
    }
}
