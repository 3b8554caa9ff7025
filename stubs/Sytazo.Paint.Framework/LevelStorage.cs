// Stand-in for Sytazo.Paint.Framework.LevelStorage (the maker's whiteboard framework).
using System;
using System.Collections.Generic;
using System.Linq;
using Sytazo.Paint.Framework.Level;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Z order of the elements of a slide.
    /// </summary>
    public class LevelStorage : ILevelStorage
    {
        private readonly List<Element> _levels = new List<Element>();

        public LevelStorage()
        {
        }

        public LevelStorage(ILevelContainer container)
        {
        }

        public void AddElement(Element element)
        {
            if (!_levels.Contains(element))
            {
                _levels.Add(element);
            }
        }

        public Element? GetUpLevelElement(Element element)
        {
            var index = _levels.IndexOf(element);
            return index >= 0 && index + 1 < _levels.Count ? _levels[index + 1] : null;
        }

        public LevelMoveResultCollection MoveDown(Element element, Element target)
        {
            _levels.Remove(element);
            var index = _levels.IndexOf(target);
            _levels.Insert(Math.Max(0, index), element);
            return new LevelMoveResultCollection();
        }

        public LevelMoveResultCollection ExchangeLevel(Element oldElement, Element newElement)
        {
            var index = _levels.IndexOf(oldElement);
            if (index >= 0)
            {
                _levels[index] = newElement;
            }
            else
            {
                _levels.Add(newElement);
            }

            return new LevelMoveResultCollection();
        }

        public int Compare(Element x, Element y) => _levels.IndexOf(x).CompareTo(_levels.IndexOf(y));
    }
}
