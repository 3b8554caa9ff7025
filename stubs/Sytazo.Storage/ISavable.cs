// Stand-in for Sytazo.Storage.ISavable (the maker's storage library).

namespace Sytazo.Storage
{
    public interface ISavable<T> where T : SaveInfo
    {
        T GetSaveInfo();

        void SetSaveInfo(T saveInfo);
    }
}
