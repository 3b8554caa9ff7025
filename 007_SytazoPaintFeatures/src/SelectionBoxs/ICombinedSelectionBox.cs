/*
 * Selection box that refreshes either from given transform parameters or without arguments.
 */
using Sytazo.Paint.Framework.SelectionBoxs;

namespace Sytazo.Paint.Features.SelectionBoxs
{
    public interface ICombinedSelectionBox : ISelectionBox
    {
        void Update(TransformParams transformParams);

        void Update();
    }
}
