// Stand-in for Sytazo.Paint.Framework.Settings.BoardSettingsProvider (the maker's whiteboard framework).
using System;
using System.Collections.Generic;

namespace Sytazo.Paint.Framework.Settings
{
    /// <summary>
    /// The settings of one board, created on first use.
    /// </summary>
    public class BoardSettingsProvider
    {
        private static readonly BoardSettingsProvider Default = new BoardSettingsProvider(null);

        private readonly Dictionary<Type, BoardSettings> _settings = new Dictionary<Type, BoardSettings>();

        public BoardSettingsProvider(Board? board) => Board = board;

        /// <summary>
        /// The provider of the board in use.
        /// </summary>
        public static BoardSettingsProvider Current { get; set; } = Default;

        public Board? Board { get; }

        public ThresholdBoardSettings ThresholdBoardSettings => GetSettings<ThresholdBoardSettings>();

        public T GetSettings<T>() where T : BoardSettings, new()
        {
            if (!_settings.TryGetValue(typeof(T), out var settings))
            {
                settings = new T();
                _settings.Add(typeof(T), settings);
            }

            return (T) settings;
        }
    }
}
