using System.Windows.Controls;

namespace Sytazo.IxvaVex.UI.Controls
{
    /// <summary>
    /// The input box of the feedback form.
    /// </summary>
    public class CustomTextBox : TextBox
    {
    }
}
