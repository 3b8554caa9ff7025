using System.Windows.Controls;

namespace Sytazo.IxvaVex.PptAssistant.Controls;

/// <summary>
/// A toolbar button; its art is blank until images are supplied.
/// </summary>
public class ImageButton : Button
{
}
