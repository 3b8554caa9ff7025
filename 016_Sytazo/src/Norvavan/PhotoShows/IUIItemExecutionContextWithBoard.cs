/*
 * Extends IUIItemExecutionContext with read-only access to a Board.
 */
using Sytazo.Paint.Framework;

namespace Sytazo.Norvavan.PhotoShows
{
    public interface IUIItemExecutionContextWithBoard : IUIItemExecutionContext
    {
        Board Board { get; }
    }
}
