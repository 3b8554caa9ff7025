/*
 * An empty Mode that DesktopBoardWindow uses for its click-through select state.
 */
using Sytazo.Paint.Framework;

namespace Sytazo.Paint.DesktopMode;

internal class DesktopMode : Mode
{
}
