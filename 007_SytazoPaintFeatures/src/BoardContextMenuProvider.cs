/*
 * Attaches a context-menu provider to boards and slides through an inherited WPF attached
 * property, and supplies a default provider whose menu methods return null. Because the property
 * inherits, a value set on a Board can be read back from descendants such as a Slide, which the
 * Slide getter relies on. The Board getter creates and stores a default provider when none is set,
 * so it never returns null. The Slide getter does the same only when the slide's Parent is a
 * Board; otherwise it can return null.
 */
using System.Collections.Generic;
using System.Windows;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features
{
    public class BoardContextMenuProvider : IBoardContextMenuProvider
    {
        /// <summary>
        /// Registered with FrameworkPropertyMetadataOptions.Inherits, so a value set on an element
        /// flows down to child elements unless a child sets its own value.
        /// </summary>
        internal static readonly DependencyProperty ContextMenuProviderProperty = DependencyProperty.RegisterAttached(
            "ContextMenuProvider", typeof(IBoardContextMenuProvider), typeof(BoardContextMenuProvider), new FrameworkPropertyMetadata(defaultValue: default(IBoardContextMenuProvider), flags: FrameworkPropertyMetadataOptions.Inherits));

        internal static void SetContextMenuProvider(DependencyObject element, IBoardContextMenuProvider value)
        {
            element.SetValue(ContextMenuProviderProperty, value);
        }

        internal static IBoardContextMenuProvider GetContextMenuProvider(DependencyObject element)
        {
            return (IBoardContextMenuProvider) element.GetValue(ContextMenuProviderProperty);
        }

        /// <summary>
        /// The default provider offers no menu: both overloads return null whatever the selection.
        /// </summary>
        System.Windows.Controls.ContextMenu IBoardContextMenuProvider.GetContextMenu()
        {
            return null;
        }

        System.Windows.Controls.ContextMenu IBoardContextMenuProvider.GetContextMenu(IList<Element> selectedElements)
        {
            return null;
        }
    }

    public static class BoardContextMenuExtensions
    {
        public static void SetContextMenuProvider([NotNull] this Board board, [NotNull] IBoardContextMenuProvider generator)
        {
            if (board == null)
                throw new System.ArgumentNullException(nameof(board));
            if (generator == null)
                throw new System.ArgumentNullException(nameof(generator));
            board.SetValue(BoardContextMenuProvider.ContextMenuProviderProperty, generator);
        }

        [NotNull]
        public static IBoardContextMenuProvider GetContextMenuProvider([NotNull] this Board board)
        {
            if (board == null)
                throw new System.ArgumentNullException(nameof(board));
            var provider = (IBoardContextMenuProvider) board.GetValue(BoardContextMenuProvider.ContextMenuProviderProperty);
            if (provider == null)
            {
                // The new default is stored on the board, so later calls on the same board return
                // this same instance.
                provider = new BoardContextMenuProvider();
                board.SetContextMenuProvider(provider);
            }

            return provider;
        }

        [CanBeNull]
        public static IBoardContextMenuProvider GetBoardContextMenuProvider([NotNull] this Slide slide)
        {
            if (slide == null)
                throw new System.ArgumentNullException(nameof(slide));

            var provider = (IBoardContextMenuProvider) slide.GetValue(BoardContextMenuProvider.ContextMenuProviderProperty);
            if (provider == null)
            {
                // A slide with no inherited provider and a Parent that is not a Board gets nothing
                // created, and the method returns null.
                var board = slide.Parent as Board;
                if (board != null)
                {
                    provider = new BoardContextMenuProvider();
                    board.SetContextMenuProvider(provider);
                }
            }

            return provider;
        }
    }
}
