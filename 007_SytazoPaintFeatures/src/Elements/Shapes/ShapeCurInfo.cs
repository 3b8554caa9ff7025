using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    public static class ShapeCurInfo
    {
        /// <summary>
        /// Pack URI built from this assembly's full name, so cursor files resolve from this
        /// assembly's resources even when loaded from another one; {0} takes the file name.
        /// </summary>
        private static readonly string CursorUriTemplate = "pack://application:,,,/" + typeof(Element).Assembly.FullName + ";component/Resources/Cursor/{0}";

        public static readonly string DragCur = string.Format(CursorUriTemplate, "DragNode.cur");
        public static readonly string AddNodeCur = string.Format(CursorUriTemplate, "AddNode.cur");
        public static readonly string HoverCur = string.Format(CursorUriTemplate, "DrawFreeCur.cur");
        public static readonly string MoveCur = string.Format(CursorUriTemplate, "Move.cur");
    }
}
