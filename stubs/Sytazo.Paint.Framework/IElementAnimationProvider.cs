// Stand-in for Sytazo.Paint.Framework.IElementAnimationProvider (the maker's whiteboard framework).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// The animations attached to elements.
    /// </summary>
    public interface IElementAnimationProvider
    {
        ObservableCollection<IAnimation> GetAnimations(Element element);

        void AddAnimations(Element element, IEnumerable<IAnimation> animations);
    }
}
