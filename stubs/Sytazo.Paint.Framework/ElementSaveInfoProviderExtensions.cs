// Stand-in for Sytazo.Paint.Framework.ElementSaveInfoProviderExtensions (the maker's whiteboard framework).
using System;
using Sytazo.Storage;

namespace Sytazo.Paint.Framework
{
    public static class ElementSaveInfoProviderExtensions
    {
        public static IElementSaveInfoProvider GetElementSaveInfoProvider<T>(this ISavable<T> savable) where T : ElementSaveInfo
            => new SavableProvider<T>(savable);

        private sealed class SavableProvider<T> : IElementSaveInfoProvider where T : ElementSaveInfo
        {
            private readonly ISavable<T> _savable;

            public SavableProvider(ISavable<T> savable) => _savable = savable;

            public ElementSaveInfo GetSaveInfo() => _savable.GetSaveInfo();

            public void SetSaveInfo(ElementSaveInfo saveInfo) => _savable.SetSaveInfo((T) saveInfo);
        }
    }
}
