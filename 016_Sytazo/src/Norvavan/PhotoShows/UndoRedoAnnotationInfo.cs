/*
 * Undo or redo notice payload, with the direction in Type and an ink or operation id in Action.
 */
namespace Sytazo.Norvavan.PhotoShows
{
    public class UndoRedoAnnotationInfo : NotifyInfo
    {
        public int Type { get; set; }

        public string Action { get; set; }
    }
}
