using System.Windows;

namespace Sytazo.IxvaVex.UI.Dialogs;

/// <summary>
/// 消息对话框构造器
/// </summary>
public interface IMessageDialogGenerator
{
    /// <summary>
    /// The content of a message dialog: a message, a detail line and an optional tooltip.
    /// </summary>
    object GenerateContent(string content, string detail, int minHight = 0, int minWith = 0, string? toolTip = null);

    /// <summary>
    /// The content of a message dialog: a message with any element below it.
    /// </summary>
    object GenerateContent(string content, UIElement detail, int minHight = 0, int minWith = 0);
}
