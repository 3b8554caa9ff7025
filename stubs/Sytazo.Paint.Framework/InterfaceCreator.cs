// Stand-in for Sytazo.Paint.Framework.InterfaceCreator (the maker's whiteboard framework).
using System;
using System.Collections.Generic;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Registry of factories for framework interfaces that feature libraries implement.
    /// </summary>
    public static class InterfaceCreator
    {
        private static readonly Dictionary<Type, Func<object?, object>> Factories = new Dictionary<Type, Func<object?, object>>();

        public static void RegisterInterfaceInstance<T>(Func<object?, T> factory) where T : class =>
            Factories[typeof(T)] = arg => factory(arg);

        public static void RegisterInterfaceInstance<T>(Func<T> factory) where T : class =>
            Factories[typeof(T)] = _ => factory();

        public static T? GetInterfaceInstance<T>(object? arg = null) where T : class =>
            Factories.TryGetValue(typeof(T), out var factory) ? (T) factory(arg) : null;
    }
}
