using System.Windows.Controls;

namespace Sytazo.IxvaVex.PptAssistant.Controls;

/// <summary>
/// A toolbar button of which one in its group stays checked (select, pen, eraser).
/// </summary>
public class ImageRadioButton : RadioButton
{
}
