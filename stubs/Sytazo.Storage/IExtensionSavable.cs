// Stand-in for Sytazo.Storage.IExtensionSavable (the maker's storage library).
using System;

namespace Sytazo.Storage
{
    public interface IExtensionSavable<T>
    {
    }
}
