using System.Windows.Controls;

namespace Sytazo.IxvaVex.PptAssistant.Controls;

/// <summary>
/// The bubble around the guide hint.
/// </summary>
public class ArrowBorder : Border
{
}
