// Stand-in for Sytazo.Storage.IExtension (the maker's storage library).
using System;

namespace Sytazo.Storage
{
    public interface IExtension<T>
    {
    }
}
