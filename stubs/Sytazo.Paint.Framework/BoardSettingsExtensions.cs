// Stand-in for Sytazo.Paint.Framework.BoardSettingsExtensions (the maker's whiteboard framework).
using System.Runtime.CompilerServices;
using System.Windows;
using Sytazo.Paint.Framework.Settings;

namespace Sytazo.Paint.Framework
{
    /// <summary>
    /// Settings lookup from any board, slide or element.
    /// </summary>
    public static class BoardSettingsExtensions
    {
        private static readonly ConditionalWeakTable<Board, BoardSettingsProvider> Providers = new ConditionalWeakTable<Board, BoardSettingsProvider>();

        public static BoardSettingsProvider Settings(this DependencyObject element)
        {
            var board = element as Board ?? Board.GetBoard(element);
            return board == null ? BoardSettingsProvider.Current : Providers.GetValue(board, b => new BoardSettingsProvider(b));
        }

        public static T GetSettings<T>(this DependencyObject element) where T : BoardSettings, new() => element.Settings().GetSettings<T>();
    }
}
