// Stand-in for Sytazo.Paint.Framework.ElementSaveInfo (the maker's whiteboard framework).
using System;
using System.Linq;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Stored form of an element: id, bounds and level.
    /// </summary>
    public class ElementSaveInfo : Sytazo.Storage.SaveInfo
    {
        public string? Id { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public int? Level { get; set; }

        /// <summary>
        /// Creates the element this save-info describes (a registered element type named like the save-info).
        /// </summary>
        public Element? ToElement()
        {
            var name = GetType().Name;
            var elementName = name.EndsWith("SaveInfo") ? name.Substring(0, name.Length - "SaveInfo".Length) : name;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (var type in assembly.GetTypes().Where(t => t.Name == elementName || t.Name == elementName + "Element"))
                {
                    if (typeof(Element).IsAssignableFrom(type) && Activator.CreateInstance(type) is Element element)
                    {
                        element.SetElementSaveInfo(this);
                        return element;
                    }
                }
            }

            return null;
        }

        public ElementSaveInfo Clone()
        {
            var clone = CloneElement();
            clone.Extensions = Extensions.ToList();
            return clone;
        }

        /// <summary>
        /// A copy of this save-info (shallow by default).
        /// </summary>
        protected virtual ElementSaveInfo CloneElement() => (ElementSaveInfo) MemberwiseClone();
    }
}
