/*
 * Declares a highlighter mask eraser handler that only inherits EraserHandler.
 */
using Sytazo.Paint.Common;

namespace Sytazo.Paint.Inks.Highlighter;

internal class HighlighterInkMaskEraserHandler : EraserHandler {
}
