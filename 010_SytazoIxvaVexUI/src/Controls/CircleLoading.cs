using System.Windows.Controls;

namespace Sytazo.IxvaVex.UI.Controls
{
    /// <summary>
    /// The busy indicator shown while the connection info is being prepared.
    /// </summary>
    public class CircleLoading : ProgressBar
    {
        public CircleLoading()
        {
            IsIndeterminate = true;
            Height = 4;
        }
    }
}
