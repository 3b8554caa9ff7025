using System.Windows.Controls.Primitives;

namespace Sytazo.IxvaVex.PptAssistant.Controls;

/// <summary>
/// A toolbar button that toggles on and off (inner board, control window).
/// </summary>
public class ImageCheckButton : ToggleButton
{
}
