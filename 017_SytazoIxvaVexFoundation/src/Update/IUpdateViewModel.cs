using System.ComponentModel;

namespace Sytazo.IxvaVex.Foundation.Update
{
    /// <summary>
    /// What the updater found, shown by the About window.
    /// </summary>
    public interface IUpdateViewModel : INotifyPropertyChanged
    {
        bool IsInstalled { get; set; }

        bool HasNewVersionFromMyou { get; set; }

        bool HasNewVersionFromOfficialWebsite { get; set; }

        string NewVersion { get; set; }
    }
}
