// Stand-in for Sytazo.Paint.Framework.LevelManager (the maker's whiteboard framework).
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Z-order helpers over a slide's level storage.
    /// </summary>
    public static class LevelManager
    {
        private static readonly DependencyProperty InitializedLevelPropertiesProperty = DependencyProperty.RegisterAttached(
            "InitializedLevelProperties", typeof(InitializedLevelProperties), typeof(LevelManager), new PropertyMetadata(null));

        public static void SetInitializedLevelProperties(Element element, InitializedLevelProperties properties) =>
            element.SetValue(InitializedLevelPropertiesProperty, properties);

        public static Element? GetTopElement(Slide slide, IEnumerable<Element> elements) =>
            GetLevelSortedElements(slide, elements).LastOrDefault();

        public static List<Element> GetLevelSortedElements(Slide slide, IEnumerable<Element> elements)
        {
            var list = elements.ToList();
            list.Sort(slide.LevelStorage.Compare);
            return list;
        }
    }
}
