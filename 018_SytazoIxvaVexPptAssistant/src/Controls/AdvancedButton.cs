using System.Windows.Controls;

namespace Sytazo.IxvaVex.PptAssistant.Controls;

/// <summary>
/// A button whose content is free (the slide number of the slide panel).
/// </summary>
public class AdvancedButton : Button
{
}
