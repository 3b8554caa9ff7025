using Sytazo.Paint.Framework;

namespace Sytazo.Paint.Features.Elements.Shapes
{
    public static class ShapeCurInfo
    {
        /// <summary>
        /// Pack URI built from the short name of Element's assembly, so cursor files resolve from
        /// that assembly's resources even when loaded from another one; {0} takes the file name.
        /// </summary>
        private static readonly string CursorUriTemplate = "pack://application:,,,/" + typeof(Element).Assembly.GetName().Name + ";component/Resources/Cursor/{0}";

        public static readonly string DragCur = string.Format(CursorUriTemplate, "DragNode.cur");
        public static readonly string AddNodeCur = string.Format(CursorUriTemplate, "AddNode.cur");
        public static readonly string HoverCur = string.Format(CursorUriTemplate, "DrawFreeCur.cur");
        public static readonly string MoveCur = string.Format(CursorUriTemplate, "Move.cur");
    }
}
