// Stand-in for Sytazo.Storage.SaveInfo (the maker's storage library).
using System.Collections.Generic;
using System.Linq;

namespace Sytazo.Storage
{
    /// <summary>
    /// Base of every stored object: its extensions travel with it.
    /// </summary>
    public abstract class SaveInfo
    {
        public IList<SaveInfo> Extensions { get; set; } = new List<SaveInfo>();

        public T? GetExtension<T>() where T : SaveInfo => Extensions.OfType<T>().FirstOrDefault();
    }
}
