using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Sytazo.IxvaVex.Foundation.Update
{
    /// <summary>
    /// The one update state of the program, registered in the container by ContainerStartup.
    /// </summary>
    public class UpdateViewModel : IUpdateViewModel
    {
        private bool _isInstalled;
        private bool _hasNewVersionFromMyou;
        private bool _hasNewVersionFromOfficialWebsite;
        private string _newVersion = string.Empty;

        public event PropertyChangedEventHandler? PropertyChanged;

        public bool IsInstalled
        {
            get => _isInstalled;
            set => SetField(ref _isInstalled, value);
        }

        public bool HasNewVersionFromMyou
        {
            get => _hasNewVersionFromMyou;
            set => SetField(ref _hasNewVersionFromMyou, value);
        }

        public bool HasNewVersionFromOfficialWebsite
        {
            get => _hasNewVersionFromOfficialWebsite;
            set => SetField(ref _hasNewVersionFromOfficialWebsite, value);
        }

        public string NewVersion
        {
            get => _newVersion;
            set => SetField(ref _newVersion, value);
        }

        private void SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
