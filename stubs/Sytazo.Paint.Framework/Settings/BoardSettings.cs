// Stand-in for Sytazo.Paint.Framework.Settings.BoardSettings (the maker's whiteboard framework).
using System.Collections.Generic;
using System.ComponentModel;

namespace Sytazo.Paint.Framework.Settings
{
    /// <summary>
    /// Base of a group of board settings; one instance per board and type.
    /// </summary>
    public abstract class BoardSettings : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        protected void SetValue<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
