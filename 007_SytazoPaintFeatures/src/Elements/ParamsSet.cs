/*
 * Side table that holds at most one value per element and per type, stored as a dictionary from
 * elements to dictionaries keyed by the type argument of each call.
 */
using System;
using System.Collections.Generic;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Elements
{
    class ParamsSet
    {
        public T Get<T>(Element element) where T : class
        {
            // The key is the compile-time T, so a value stored with Set<Base> is found by
            // Get<Base> but not by Get<Derived>.
            var type = typeof(T);
            if (_paramDictionary.ContainsKey(element) && _paramDictionary[element].ContainsKey(type))
            {
                return (T)_paramDictionary[element][type];
            }

            return null;
        }

        public void Set<T>(Element element, T value)
        {
            var type = typeof(T);
            // The first value for an element creates its inner dictionary; later calls add or
            // overwrite, so repeated Set calls keep only the latest value.
            if (!_paramDictionary.ContainsKey(element))
            {
                var paramDictionary = new Dictionary<Type, object>();
                _paramDictionary.Add(element, paramDictionary);
                paramDictionary.Add(type,value);
            }
            else
            {
                if (_paramDictionary[element].ContainsKey(type))
                {
                    _paramDictionary[element][type] = value;
                }
                else
                {
                    _paramDictionary[element].Add(type, value);
                }
            }
        }

        public void Remove<T>(Element element)
        {
            if (_paramDictionary.ContainsKey(element))
            {
                // An element that was never set is ignored, and removing its last type leaves an
                // empty inner dictionary behind.
                _paramDictionary[element].Remove(typeof(T));
            }
        }

        Dictionary<Element, Dictionary<Type, Object>> _paramDictionary =
            new Dictionary<Element, Dictionary<Type, object>>();
    }
}
